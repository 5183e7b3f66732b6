using NormeRex.Data.Pmc;
using System;
using System.Collections.Generic;
using System.Linq;
#nullable enable
namespace ImportWizard
{
	/// <summary>
	/// What the measurements section's view (the measurements editor's host) asks of the flags: the flag list, its
	/// changes, and the flags set on the editor's chart.
	/// </summary>
	internal partial class FlaggingViewModel
	{
		/// <summary>
		/// Raised with the flag list when the flags of the plates are set anew: the hub's whole flag set replaced, or a
		/// flag set by the user in the list.
		/// </summary>
		public event Action<IEnumerable<DataPointReference>>? PlatesFlagsChanged;

		/// <summary>
		/// Raised with the flag list when flagged positions change; the positions show on the plate layout.
		/// </summary>
		public event Action<IEnumerable<DataPointReference>>? PlateFlagsChanged;

		/// <summary>
		/// The flagged points and positions of the run details; null when the run details hold none.
		/// </summary>
		public IEnumerable<DataPointReference>? GetFlagList()
		{
			return dataHub.GetFlags();
		}

		/// <summary>
		/// A flag set on the measurements editor's chart, stored by the hub as the chart's flag (a point only where the
		/// plug-in is MTA). The hub raises no flag event for a point, so the list's point rows are read again from the
		/// run details; a position's change comes back through the hub's update.
		/// </summary>
		public void ApplyFlag(FlagReference flag)
		{
			if (dataHub.SetChartFlagged(flag) && !flag.IsPosition)
			{
				OnFlaggedPointChanged();
			}
		}

		/// <summary>
		/// Subscribed after the list's own handlers, so the list is filled again before the editor is told.
		/// </summary>
		private void SubscribeToEditorFlags()
		{
			dataHub.FlaggedPositionsChanged += (sender, e) => PlateFlagsChanged?.Invoke(GetFlagList() ?? Enumerable.Empty<DataPointReference>());
			dataHub.FlaggedPointChanged += RaisePlatesFlagsChanged;
			dataHub.FlaggedDataUpdateRequired += RaisePlatesFlagsChanged;
		}

		private void RaisePlatesFlagsChanged()
		{
			PlatesFlagsChanged?.Invoke(GetFlagList() ?? Enumerable.Empty<DataPointReference>());
		}
	}
}
