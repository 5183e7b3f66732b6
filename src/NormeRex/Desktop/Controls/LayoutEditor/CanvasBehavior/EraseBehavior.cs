/*
 * Implements the erase tool on a plate canvas: a press captures the mouse, snapshots the current
 * container's positions and erases the sample at the pressed position. Dragging erases each
 * further position the pointer reports. Release compares the snapshot with the live positions and
 * pushes a single undo entry holding every changed index, then releases the mouse. Register must
 * run before any handler fires, and UnRegister detaches the three handlers.
 */
using System.Collections.Generic;
using System.Linq;
using FillSettingsEditorHost;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Desktop.Controls.LayoutEditor.PlateCanvasControl.ControlEventArgs;
using NormeRex.PlugIns;
using NormeRex.Assets;

namespace NormeRex.Desktop.Controls.LayoutEditor.CanvasBehavior {
	public class EraseBehavior : CanvasBehaviorBase {
		/// <summary>
		/// Set on press and cleared on release, so mouse moves without a held button erase nothing.
		/// </summary>
		private bool Dragging;
		/// <summary>
		/// Non-null only between a press and the next release; a release with no prior press finds
		/// it null and records no undo.
		/// </summary>
		private Container BackupContainer;
		public EraseBehavior(IDependencyContainer container) : base(container) { }

		/// <summary>
		/// Looked up again on every access, so it follows whichever container LayoutBuilder
		/// currently selects.
		/// </summary>
		private Container CurrentContainer => LayoutBuilder.UserLayout.Containers[LayoutBuilder.CurrentContainer];

		public override void Register(PlateCanvasControl.PlateCanvas plateCanvas) {
			PlateCanvas = plateCanvas;
			// Set the cursor
			PlateCanvas.PlateCursor = Cursors.Erase;
			PlateCanvas.CanvasMouseClickStart += PlateCanvas_CanvasMouseClickStart;
			PlateCanvas.CanvasMouseUp += PlateCanvas_CanvasMouseUp;
			PlateCanvas.CanvasMouseMove += PlateCanvas_CanvasMouseMove;
		}

		public override void UnRegister() {
			PlateCanvas.CanvasMouseClickStart -= PlateCanvas_CanvasMouseClickStart;
			PlateCanvas.CanvasMouseUp -= PlateCanvas_CanvasMouseUp;
			PlateCanvas.CanvasMouseMove -= PlateCanvas_CanvasMouseMove;
		}

		private void PlateCanvas_CanvasMouseClickStart(CanvasMouseActionEventArgs e) {
			Dragging = true;
			PlateCanvas.CanvasCaptureMouse();
			// Keep a backup to undo.
			BackupCurrentContainer();
			// Process click
			ModifyPosition(e.Position);
		}

		private void PlateCanvas_CanvasMouseMove(CanvasMouseMoveEventArgs e) {
			if (!Dragging) return;
			// Process click & drag
			ModifyPosition(e.Position);
		}

		private void PlateCanvas_CanvasMouseUp(CanvasMouseActionEventArgs e) {
			RecordUndo();
			PlateCanvas.CanvasReleaseMouse();
			Dragging = false;
		}

		private void RecordUndo() {
			// Record undo only if user modified positions
			if (BackupContainer != null) {
				Dictionary<int, CanvasTransform.PositionChange> listChanges = RecordNecessaryChanges();
				// Record undo only if necessary
				if (listChanges.Count > 0) {
					UndoRedoStack.Do(
						new CanvasTransform(
							LayoutBuilder.CurrentContainer,
							listChanges),
						LayoutBuilder.UserLayout);
				}
				BackupContainer = null;
			}
		}

		private Dictionary<int, CanvasTransform.PositionChange> RecordNecessaryChanges() {
			Dictionary<int, CanvasTransform.PositionChange> changes =
				new Dictionary<int, CanvasTransform.PositionChange>();
			// Reads both lists with the same index, so the position count must stay the same
			// between press and release.
			for (int i = 0; i < CurrentContainer.Positions.Count; i++) {
				if (HasPositionChanged(CurrentContainer.Positions[i], BackupContainer.Positions[i])) {
					// For example, if positions 3 and 4 were erased in one drag, the dictionary
					// holds keys 3 and 4, each pairing its old and new value.
					changes.Add(i,
						new CanvasTransform.PositionChange(BackupContainer.Positions[i],
							CurrentContainer.Positions[i]));
				}
			}
			return changes;
		}

		/// <summary>
		/// Only Group and TypeId count as a change, so an edit to any other field produces no undo
		/// entry.
		/// </summary>
		private bool HasPositionChanged(SampleInfo a, SampleInfo b) {
			if (a.Group != b.Group) return true;
			if (a.TypeId != b.TypeId) return true;
			return false;
		}

		private void ModifyPosition(int index) {
			// The event's Position is used directly as the sample index to erase.
			LayoutBuilder.EraseSample(index);
		}

		private void BackupCurrentContainer() {
			// Copy taken before any erasing, serving as the "before" side of each recorded change.
			List<SampleInfo> list = CurrentContainer.Positions.ToList();
			BackupContainer = new Container(list);
		}
	}
}
