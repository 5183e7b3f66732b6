/*
 * Links the measurements editor to a view model implementing ITabbedImportTarget: the view model's
 * flagging service pushes flag lists into the editor, and points flagged in the editor go back
 * into the service. A shared guard stops the two directions from re-entering each other.
 */
namespace NormeRex.Desktop.Analysis.Views
{
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Markup;
	using ImportWizard;
	using NormeRex.Data.Pmc;
	using NormeRex.Desktop.MeasurementsEditor;

	/// <summary>
	/// Interaction logic for MeasurementsManagementControl.xaml
	/// </summary>
	public partial class MeasurementsManagementControl : UserControl
	{
		/// <summary>
		/// Set while a flag change is being applied; the plates and editor handlers return early
		/// while it is set, so a change raised by the other side during that work is ignored.
		/// </summary>
		private bool _flagChangeInProgress;

		public MeasurementsManagementControl()
		{
			this.InitializeComponent();
		}

		private ITabbedImportTarget ViewModel =>
			this.DataContext as ITabbedImportTarget;

		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (this.ViewModel == null)
			{
				return;
			}

			this.ViewModel.InputElement = this.Editor;
			this.ViewModel.Flagging.PlatesFlagsChanged += this.OnPlatesFlagsChanged;
			this.ViewModel.Flagging.PlateFlagsChanged += this.OnPlateFlagsChanged;

			var flags = this.ViewModel.Flagging.GetFlagList();
			if (flags == null)
			{
				return;
			}

			this.Editor.ApplyNewChartFlags(flags);
		}

		private void OnPlateFlagsChanged(IEnumerable<DataPointReference> refs)
		{
			this.Editor.ApplyNewChartFlags(refs);
			// Unlike the plates handler, this path is not guarded and also redraws the layout; the
			// returned task is discarded, not awaited.
			_ = this.Editor.RedrawMeasurementsLayoutWithProgress();
		}

		private void OnPlatesFlagsChanged(IEnumerable<DataPointReference> refs)
		{
			if (this._flagChangeInProgress)
			{
				return;
			}

			this._flagChangeInProgress = true;
			this.Editor.ApplyNewChartFlags(refs);
			this._flagChangeInProgress = false;
		}

		private void OnMeasurementsEditorKineticPointFlagged(FlagReference flagRef)
		{
			if (this._flagChangeInProgress)
			{
				return;
			}

			this._flagChangeInProgress = true;
			this.ViewModel?.Flagging.ApplyFlag(flagRef);
			this.Editor.UpdateChartFlags(flagRef);
			this._flagChangeInProgress = false;
		}
	}
}
