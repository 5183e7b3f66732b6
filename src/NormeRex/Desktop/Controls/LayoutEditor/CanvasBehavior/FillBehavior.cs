/*
 * Implements the paint tool of a plate canvas. A press, drag and release picks a range of
 * positions, and a double click on a plate with no used positions picks all of them; the range is
 * then filled from the current fill settings. A single-position fill with the save user setting
 * goes straight onto the undo stack. Any other fill is a preview: it restores a backup, fills, and
 * hands the range to the event source, whose later Apply or Cancel state either commits the
 * recorded changes as one undoable step or discards the backup. While a backup exists, each change
 * to the fill settings reruns the preview fill, and after a commit the settings' group is moved on
 * for the next fill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using FillSettingsEditorHost;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Desktop.Controls.LayoutEditor.Models;
using NormeRex.Desktop.Controls.LayoutEditor.Observer;
using NormeRex.Desktop.Controls.LayoutEditor.PlateCanvasControl;
using NormeRex.Desktop.Controls.LayoutEditor.ViewModels;
using NormeRex.Desktop.Tools;
using NormeRex.Layout.Sampling.Models;
using NormeRex.PlugIns;
using NormeRex.Desktop.Controls.LayoutEditor.PlateCanvasControl.ControlEventArgs;

namespace NormeRex.Desktop.Controls.LayoutEditor.CanvasBehavior
{
    public class FillBehavior : CanvasBehaviorBase, Observer.IObserver<FillEditSettingsViewModel>
    {
        private bool _isSelection;
        /// <summary>
        /// Start and End hold the position indices of the pressed and released samples. Latest
        /// holds the last position the drag highlighted.
        /// </summary>
        private readonly PageRange _selectionRange = new PageRange();

        private readonly SelectionHolder _selectionArea = new SelectionHolder();
        private readonly IDisposable _fillEditSettingsObserver;
        /// <summary>
        /// Keyed by position index, this holds the values written by the last preview fill. The old
        /// dictionary holds what those same positions held before it, and FillAndApply pairs the
        /// two by key.
        /// </summary>
        private Dictionary<int, SampleInfo> _newPreviewSampleInfos;
        private Dictionary<int, SampleInfo> _oldPreviewSampleInfos;
        /// <summary>
        /// Resolved from the container on every access.
        /// </summary>
        private IPlateEventSource _mainViewModel => Container.Resolve<IPlateEventSource>();
        /// <summary>
        /// Non-null only while a preview is pending, and FillPositions does nothing without it.
        /// </summary>
        private BackupPlate _backupPlate;

        public FillBehavior(IDependencyContainer container)
            : base(container)
        {
            // The subscription is kept so Dispose can end it; settings changes arrive through
            // OnChanged.
            _fillEditSettingsObserver = FillEditSettings.Subscribe(this);
        }

        private bool IsSelection
        {
            get => _isSelection;
            set => _isSelection = value;
        }

        private PageRange SelectionRange => _selectionRange;

        private SelectionHolder SelectionArea => _selectionArea;

        private IDisposable FillEditSettingsObserver => _fillEditSettingsObserver;

        private Dictionary<int, SampleInfo> NewPreviewSampleInfos
        {
            get => _newPreviewSampleInfos;
            set => _newPreviewSampleInfos = value;
        }

        private Dictionary<int, SampleInfo> OldPreviewSampleInfos
        {
            get => _oldPreviewSampleInfos;
            set => _oldPreviewSampleInfos = value;
        }

        private BackupPlate BackupPlate
        {
            get => _backupPlate;
            set => _backupPlate = value;
        }

        public override void Register(PlateCanvasControl.PlateCanvas plateCanvas)
        {
            PlateCanvas = plateCanvas;
            PlateCanvas.PlateCursor = NormeRex.Assets.Cursors.Paint;
            PlateCanvas.CanvasMouseDoubleClick += CanvasMouseDoubleClick;
            PlateCanvas.CanvasMouseMove += CanvasMouseMove;
            PlateCanvas.CanvasMouseUp += CanvasMouseUp;
            PlateCanvas.CanvasMouseClickStart += CanvasMouseClickStart;
            
            // Preview results come back through StateChanged, so it is hooked and unhooked
            // together with the mouse handlers.
            _mainViewModel.StateChanged += OnPreviewResult;
        }

        public override void UnRegister()
        {
            PlateCanvas.CanvasMouseDoubleClick -= CanvasMouseDoubleClick;
            PlateCanvas.CanvasMouseMove -= CanvasMouseMove;
            PlateCanvas.CanvasMouseUp -= CanvasMouseUp;
            PlateCanvas.CanvasMouseClickStart -= CanvasMouseClickStart;
            
            _mainViewModel.StateChanged -= OnPreviewResult;
        }

        public override void Dispose()
        {
            base.Dispose();
            // Ends the settings subscription made in the constructor.
            FillEditSettingsObserver.Dispose();
        }

        private void CanvasMouseDoubleClick(CanvasMouseActionEventArgs e)
        {
            SelectionArea.Area = null;
            PlateCanvas.CanvasReleaseMouse();
            // Only a plate whose every position is unused gets a whole-plate fill, and only when
            // the chosen type is not itself the unused type.
            if (IisPlateEmpty() && FillEditSettings.SampleTypeId != NormeRex.Data.Layout.LayoutDetails.UnusedType)
            {
                SelectionRange.Start = 0;
                SelectionRange.End = CanvasPositions();
                CanvasSelectionStop();
            }
        }

        private void CanvasMouseClickStart(CanvasMouseActionEventArgs e)
        {
            IsSelection = true;

            PlateCanvas.CanvasCaptureMouse();

            SelectionRange.Start = e.Position;
            PlateCanvas.SelectSample(SelectionRange.Start);
        }

        private void CanvasMouseUp(CanvasMouseActionEventArgs e)
        {
            if (!IsSelection)
            {
                return;
            }

            PlateCanvas.DeleteLine();
            PlateCanvas.UnSelectSample(SelectionRange.Start);
            // A negative release position applies nothing; only the sample last highlighted during
            // the drag is unselected.
            if (e.Position >= 0)
            {
                SelectionRange.End = e.Position;
                SelectionArea.Area = PlateCanvas.GetSelectedArea(SelectionRange.Start, e.Position);
                PlateCanvas.UnSelectSample(e.Position);
                CanvasSelectionStop();
            }
            else
            {
                PlateCanvas.UnSelectSample(SelectionRange.Latest);
            }

            IsSelection = false;

            PlateCanvas.CanvasReleaseMouse();
        }

        private void CanvasMouseMove(CanvasMouseMoveEventArgs e)
        {
            if (!IsSelection)
            {
                return;
            }

            // The start sample stays highlighted for the whole drag; only the previously hovered
            // sample is cleared.
            if (SelectionRange.Start != e.OldPosition)
            {
                PlateCanvas.UnSelectSample(e.OldPosition);
            }

            PlateCanvas.SelectSample(e.Position);

            SelectionRange.Latest = e.Position;

            // The guide line is always redrawn from the start position to the current one.
            PlateCanvas.DeleteLine();
            PlateCanvas.DrawNewLine(SelectionRange.Start, e.Position);
        }

        private void CanvasSelectionStop()
        {
            // A press and release on the same position is a single-position fill. With the save
            // user setting it is written at once; otherwise it is previewed like any range.
            if (SelectionRange.Start == SelectionRange.End)
            {
                if (UserSettings.GetIsSave())
                {
                    ApplyPreview();
                }
                else
                {
                    Preview();    
                }
            }
            else
            {
                Preview();
            }
            
        }

        
        private void Preview()
        {
            // The backup must exist before FillPositions runs, because that method returns early
            // without it.
            CreateBackup();
            FillPositions();
            // The outcome of the preview comes back later as a StateChanged call into
            // OnPreviewResult.
            _mainViewModel.Apply(SelectionRange, SelectionArea);
        }
        
        private void ApplyPreview()
        {
            FillDirectly();
        }

        private void CreateBackup()
        {
            BackupPlate = new BackupPlate(LayoutBuilder);
        }

        private void FillAndApply()
        {
            // Clearing the backup keeps the previewed fill on the layout and stops later settings
            // changes from refilling it.
            BackupPlate = null;
            // Each filled position becomes an old-to-new change, so a single undo step reverts the
            // whole fill.
            var filledSamples = NewPreviewSampleInfos.Keys.ToDictionary(x => x, x => new CanvasTransform.PositionChange(OldPreviewSampleInfos[x], NewPreviewSampleInfos[x]));
            UndoRedoStack.Do(new CanvasTransform(LayoutBuilder.CurrentContainer, filledSamples), LayoutBuilder.UserLayout);
            SetFillSettings(NewPreviewSampleInfos);
        }

        private void DiscardBackup()
        {
            BackupPlate?.Discard();
            BackupPlate = null;
        }
        
        private void FillPositions()
        {
            if (BackupPlate == null)
            {
                return;
            }

            // Restoring the backup first makes every preview start from the plate as it was before
            // previewing, so refills after settings changes do not stack on each other.
            BackupPlate.ApplyBackup();
            
            // Snapshot of type and group for each position before filling, indexed by position so
            // the filled keys can look up their previous values.
            var oldPositions = LayoutBuilder.UserLayout.Containers[LayoutBuilder.CurrentContainer].Positions.Select(x => new SampleInfo(x.TypeId, x.Group, null)).ToList();

            var fill = LayoutBuilder.Fill(new Range<int>(SelectionRange.Start, SelectionRange.End), FillEditSettings);
            
            var oldSampleInfos = fill.Keys.ToDictionary(x => x, x => oldPositions[x]);

            NewPreviewSampleInfos = fill;
            OldPreviewSampleInfos = oldSampleInfos;
        }

        private void FillDirectly()
        {
            // Same steps as the preview fill, but without a backup, and the result is recorded on
            // the undo stack at once.
            var oldPositions = LayoutBuilder.UserLayout.Containers[LayoutBuilder.CurrentContainer].Positions.Select(x => new SampleInfo(x.TypeId, x.Group, null)).ToList();

            var fill = LayoutBuilder.Fill(new Range<int>(SelectionRange.Start, SelectionRange.End), FillEditSettings);

            var oldSampleInfos = fill.Keys.ToDictionary(x => x, x => oldPositions[x]);

            var filledSamples = fill.Keys.ToDictionary(x => x, x => new CanvasTransform.PositionChange(oldSampleInfos[x], fill[x]));
            UndoRedoStack.Do(new CanvasTransform(LayoutBuilder.CurrentContainer, filledSamples), LayoutBuilder.UserLayout);
            SetFillSettings(fill);
        }

        private void SetFillSettings(Dictionary<int, SampleInfo> filledPositions)
        {
            var filledCountNew = filledPositions.Count;
            var maxGroup = filledPositions.Values.Max(x => x.Group);
            // A fill that wrote the unused type leaves the group setting unchanged.
            if (filledPositions.Values.Any(x => x.TypeId == NormeRex.Data.Layout.LayoutDetails.UnusedType))
            {
                return;
            }

            // Example: with settings Group 3 and six filled positions whose highest group is 5,
            // the span is 3, so remaining is 0 and replicates is 2. If the settings ask for 2
            // replicates the group becomes 6; otherwise it is set to 5.
            var remaining = filledCountNew % (maxGroup - FillEditSettings.Group + 1);
            var replicates = filledCountNew / (maxGroup - FillEditSettings.Group + 1);
            var group = (remaining == 0) && (replicates == FillEditSettings.Replicates) ? maxGroup + 1 : maxGroup;
            FillEditSettings.Group = group;
        }

        private void OnPreviewResult(SelectionState windowResult)
        {
            // Only Apply and Cancel are handled; any other state throws.
            switch (windowResult)
            {
                case SelectionState.Apply:
                    FillAndApply();
                    break;
                case SelectionState.Cancel:
                    DiscardBackup();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(windowResult));
            }
        }

        private bool IisPlateEmpty()
        {
            // Also true for a container with no positions at all.
            return LayoutBuilder.UserLayout.Containers[LayoutBuilder.CurrentContainer].Positions.All(
                x => x.TypeId == NormeRex.Data.Layout.LayoutDetails.UnusedType);
        }


        private int CanvasPositions()
        {
            // Index of the last position. For example, Height 8 and Width 12 give 95, so the range
            // covers indices 0 to 95.
            return PlateCanvas.Layout.LayoutDimensions.Height * PlateCanvas.Layout.LayoutDimensions.Width - 1;
        }

        public void OnChanged(FillEditSettingsViewModel value)
        {
            // Refills the pending preview with the new settings; with no backup present nothing
            // happens.
            FillPositions();
        }
    }
}
