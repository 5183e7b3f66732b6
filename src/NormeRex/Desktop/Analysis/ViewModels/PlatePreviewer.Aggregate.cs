/*
 * Shows a plate preview for aggregate measurement data by switching between two renderers: a
 * 3D-capable plate control for endpoint matrices and a canvas renderer for everything else.
 * HandleUserPlateSelection picks the renderer from the selected matrix type, the 3D setting and
 * the rack size. It prepares that renderer through UpdateMatrixPreviewControl and then queues a
 * redraw. QueuePlateRedraw checks the layout, containers, heatmap settings and selected indices.
 * It then renders on the UI thread and refreshes the flagged positions and the sample types in
 * use. The active renderer is held in _matrixPreview, which plate access, flashing, flagging and
 * 3D toggling go through; it stays null until the first selection.
 */
namespace NormeRex.Desktop.Analysis.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    
    using NormeRex.Data;
    using NormeRex.Desktop.Analysis.Core;
    using NormeRex.Desktop.PlateControl.Enumerations;
    using NormeRex.Data.Layout;
    using static NormeRex.Data.Layout.LayoutDetails;
    using NormeRex.Data.Pmc;
    using NormeRex.Data.Xml;
    using static NormeRex.Data.Xml.UserLayoutHelpers;
    using System.Windows;

    using GalaSoft.MvvmLight.Threading;

    public class AggregatePlatePreviewer : PlatePreviewerBase
    {
        public AggregatePlatePreviewer(PlugIns.IDependencyContainer container)
            : base(container)
        {
            // Both renderers are created up front and kept for the previewer's lifetime. Switching
            // only reassigns _matrixPreview, so each renderer keeps its own control once it has
            // been initialized.
            _plateControlPreview = new PlateControlMatrixPreview(Measurements, Sandbox, Log);
            _plateCanvasPreview = new PlateCanvasMatrixPreview(Measurements, Log);
        }

        #region PROPERTIES

        /// <summary>
        /// Null until HandleUserPlateSelection has chosen a renderer.
        /// </summary>
        public override FrameworkElement PlateControl => _matrixPreview?.PlateControl;

        #endregion

        #region METHODS

        protected override void SetKineticScaleType(KineticScalingType type)
        {
            // The scale type goes to both renderers, not only the active one, so a later switch
            // keeps the same scaling.
            _plateControlPreview.SetKineticScaleType(type);
            _plateCanvasPreview.SetKineticScaleType(type);
        }

        protected override void HandleUserPlateSelection(
            bool skipForcedRedraw = false,
            bool sizeChanged = false)
        {
            // A negative SelectedMatrixIndex means nothing is selected and falls back to the first
            // matrix, so Measurements.Matrices must not be empty here.
            Matrix currentMatrix = Measurements.Matrices[SelectedMatrixIndex > -1 ? SelectedMatrixIndex : 0];
            
            // Only use the 3D view if we are looking at an endpoint measurement in the set.
            IsEndpoint = currentMatrix.Type == MatrixType.Endpoint;
            // For example, an endpoint matrix with 3D enabled on a rack layout with more positions
            // than MaximumRackSize falls back to the canvas. Non-rack layouts skip the size check.
            // _layoutManager must already be set when IsEndpoint and Enable3DView are both true.
            Is3DSupported = IsEndpoint && Enable3DView &&
                           (!(_layoutManager.CurrentBaseLayout is RackLayout) ||
                            _layoutManager.ActiveContainerCollection.NumPositions <= MaximumRackSize);
            
            if (Is3DSupported)
            {
                UpdateMatrixPreviewControl(_plateControlPreview, skipForcedRedraw, sizeChanged);
            }
            else
            {
                // This is captured before UpdateMatrixPreviewControl, because that call creates
                // the canvas control. True means the canvas is being initialized for the first
                // time.
                var plateCanvasPreviewControlSet = (_plateCanvasPreview.PlateControl == null);
                UpdateMatrixPreviewControl(_plateCanvasPreview, skipForcedRedraw, sizeChanged);

                // Only on that first creation is the canvas's scaling type read back on the UI
                // thread, to keep PositionScaleSelected in step with it.
                if (plateCanvasPreviewControlSet)
                    this.PositionScaleSelected = InvokeInUIThread(
                        () => _plateCanvasPreview.GetScalingType() == KineticScalingType.Position);
            }

            // An animated redraw is queued even when UpdateMatrixPreviewControl returned early.
            QueuePlateRedraw(true);
            RaisePropertyChanged(nameof(PlateControl));
        }

        protected override async void QueuePlateRedraw(bool useAnimation)
        {
            // Returns before changing any state when data is missing or either selected index is
            // out of range, so IsPlateRendered keeps its previous value.
            if (this._currentUserLayout == null || this._currentContainers == null || this._heatmapSettings == null ||
                this._currentContainers.NumContainers <= this.SelectedContainerIndex ||
                this.SelectedContainerIndex < 0 || this._currentContainers.NumMatrices <= this.SelectedMatrixIndex ||
                this.SelectedMatrixIndex < 0) return;

            this.IsPlateRendered = false;

            System.IDisposable negotiation = null;
            if (useAnimation)
            {
                // The progress notification handle is disposed once rendering finishes, including
                // when rendering threw.
                negotiation = await this.ProgressNotification.RunAsync(true);
            }

            // This is completed from the UI-thread callback, so the method ends only after
            // rendering. SetResult sits after the catch, so the await completes even when
            // rendering fails.
            TaskCompletionSource<object> agggregatePlateRedrawMonitor = new TaskCompletionSource<object>();
                    
            // Perform the drawing on the UI thread.
            DispatcherHelper.CheckBeginInvokeOnUI(()=>
            {
                this.Log.Debug("Plate redraw started.", null);
                try
                {
                    this._matrixPreview.Render(this._currentUserLayout,
                        this._currentContainers,
                        this.SelectedContainerIndex,
                        this.SelectedMatrixIndex,
                        this._heatmapSettings,
                        this.IsInHeatmapView);
                    
                    this.UpdatePlateControlFlaggedPositions();
                    
                    this.IsPlateRendered = true;
                    var currentContainer = this._currentUserLayout.GetCorrespondingContainer(this.SelectedContainerIndex);
                    // The distinct type ids of the selected container's positions are used to
                    // rebuild _sampleTypes, keeping only the layout's sample types that are
                    // actually present.
                    var sampleTypeIdsInUse =  currentContainer.Positions.Select(si => si.TypeId).Distinct();
                    this._sampleTypes.Clear();
                    this._sampleTypes.AddRange(this._layoutDetails.SampleTypes.Where(si => sampleTypeIdsInUse.Contains(si.Id)));
                }
                catch (System.Exception ex)
                {
                    this.Log.Error("Plate rendering error.", ex);
                }
                
                negotiation?.Dispose();
                agggregatePlateRedrawMonitor.SetResult(null);
                this.Log.Debug("Plate redraw completed.", null);
            });
            await agggregatePlateRedrawMonitor.Task;
        }

        protected override void UpdateHeatmapLayoutData(Layout userLayout = null)
        {
        }

        public override void InitializePlateControl(LayoutManager layoutManager)
        {
            _layoutManager = layoutManager;
            // Selection runs right after the manager is stored, because HandleUserPlateSelection
            // reads it for the rack-size check and renderer initialization.
            HandleUserPlateSelection();
        }

        public override void ReInitialize(LayoutManager layoutManager)
        {
            _currentContainers = layoutManager.ActiveContainerCollection;
            _layoutManager = layoutManager;
            _currentUserLayout = layoutManager.CurrentLayout;

            // Passing sizeChanged as true makes an already initialized renderer resize to the new
            // layout manager instead of being skipped.
            HandleUserPlateSelection(false, true);
        }

        protected override void Toggle3DView(bool show3DView)
        {
            this._matrixPreview?.Toggle3DView(show3DView);
        }

        public override void ApplyUserLayout(
            Layout userLayout,
            bool ignoreVisibility = false,
            bool skipSameLayouts = false,
            bool useAnimation = false)
        {
            // A null layout is ignored. With skipSameLayouts set, a layout that LayoutComparer
            // considers equal to the current one causes no redraw.
            if (userLayout == null || (skipSameLayouts && LayoutComparer.Equals(userLayout, _currentUserLayout))) return;

            _currentUserLayout = userLayout;
            
            QueuePlateRedraw(useAnimation);
        }
        
        protected override void SetPosIsFlashing(List<uint> positions, bool isFlashing)
        {
            this._matrixPreview?.SetFlashingPositions(positions, isFlashing);
        }
        
        protected override void UpdatePlateControlFlaggedPositions()
        {
            // Selected indices are zero-based, with -1 meaning none, while flagged positions are
            // looked up one-based. So -1 and 0 both map to 1, and 2 maps to 3.
            var containerIndex = (this.SelectedContainerIndex < 0 ? 0 : this.SelectedContainerIndex) + 1;
            var matrixIndex = (this.SelectedMatrixIndex < 0 ? 0 : this.SelectedMatrixIndex) + 1;
            this._matrixPreview?.SetFlaggedPositions(this.GetContainerFlaggedPositions(containerIndex, matrixIndex));
        }
        
        public override void SetDescriptionFormatter(
            System.Func<int, int, int, string> posDescriptionFormatter)
        {
            // The formatter goes to the base and to both renderers, so whichever renderer becomes
            // active uses it.
            base.SetDescriptionFormatter(posDescriptionFormatter);
            this._plateControlPreview.SetDescriptionFormatter(posDescriptionFormatter);
            this._plateCanvasPreview.SetDescriptionFormatter(posDescriptionFormatter);
        }
        
        #endregion

        #region PRIVATE METHODS

        private void UpdateMatrixPreviewControl(
            IMatrixPreview previewControl, bool skipForcedRedraw = false, bool sizeChanged = false)
        {
            // Work is skipped only when the same renderer is already active, the caller asked to
            // skip and the size did not change. Switching renderers always proceeds.
            if (_matrixPreview == previewControl && skipForcedRedraw && !sizeChanged) return;

            if (previewControl.PlateControl == null)
            {
                // The renderer is initialized on the UI thread. The left-button click handler is
                // attached only when the preview is not read-only.
                InvokeInUIThread(() => previewControl.Initialize(_layoutManager), false);

                if (!_isReadOnlyPredicate())
                    previewControl.SetMLBClickHandler(HandlePlateMLBClick);
            }
            else if (sizeChanged)
            {
                previewControl.SizeChange(_layoutManager);
            }

            // Assigned after preparation, so PlateControl and the forwarded calls reach the
            // renderer that was just set up.
            _matrixPreview = previewControl;
        }
        
        #endregion
        
        #region FIELDS

        private readonly PlateControlMatrixPreview _plateControlPreview;
        private readonly PlateCanvasMatrixPreview _plateCanvasPreview;
        /// <summary>
        /// Holds one of the two renderers above, or null before the first selection.
        /// </summary>
        private IMatrixPreview _matrixPreview;
        private LayoutManager _layoutManager;

        #endregion
    }
}
