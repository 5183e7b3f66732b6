/*
 * Applies recorded per-position sample changes to one container of a layout as an undoable
 * command: Do writes each new SampleInfo and Undo writes each old one, replacing only the listed
 * positions and storing the rebuilt container back at the same index.
 */
using System.Collections.Generic;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Desktop.Controls.LayoutEditor.UndoRedo;

namespace FillSettingsEditorHost
{
	internal class CanvasTransform : IContainerCommand<Layout>, ICommand<Layout>
	{
		public class PositionChange
		{
			public PositionChange(SampleInfo oldSampleInfo, SampleInfo newSampleInfo)
			{
				OldSampleInfo = oldSampleInfo;
				NewSampleInfo = newSampleInfo;
			}

			public SampleInfo OldSampleInfo { get; }

			public SampleInfo NewSampleInfo { get; }
		}

		private readonly int _containerIndex;
		/// <summary>
		/// Keys are position indices within the container; each must be inside its positions list
		/// or the indexer throws.
		/// </summary>
		private readonly Dictionary<int, PositionChange> _updatedSampleInfos;

		public CanvasTransform(int containerIndex, Dictionary<int, PositionChange> updatedSampleInfos)
		{
			_containerIndex = containerIndex;
			_updatedSampleInfos = updatedSampleInfos;
		}

		public int ContainerIndex => _containerIndex;

		public void Do(Layout layout)
		{
			MakeChange(layout, true);
		}

		public void Undo(Layout layout)
		{
			MakeChange(layout, false);
		}

		private void MakeChange(Layout layout, bool triggerRedo)
		{
			// Editing a new list leaves the current container's Positions list unchanged.
			var newSampleInfos = new List<SampleInfo>(layout.Containers[ContainerIndex].Positions);
			foreach (var positionWithSampleInfos in _updatedSampleInfos)
			{
				newSampleInfos[positionWithSampleInfos.Key] = triggerRedo
					? positionWithSampleInfos.Value.NewSampleInfo
					: positionWithSampleInfos.Value.OldSampleInfo;
			}

			layout.Containers[ContainerIndex] = layout.Containers[ContainerIndex].Copy(newSampleInfos);
		}
	}
}
