namespace NormeRex.Desktop.Analysis.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Threading;

    using GalaSoft.MvvmLight.Threading;

    using NormeRex.Data;
    using NormeRex.Data.HeatmapSettings;
    using NormeRex.Data.Layout;
    using static NormeRex.Data.Layout.LayoutDetails;
    using NormeRex.Data.Pmc;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.Analysis.Core;
    using NormeRex.Desktop.PlateControl.Enumerations;
    using NormeRex.PlugIns.IO;

    using Layout = NormeRex.Data.Layout.LayoutDetails.Layout;

    /// <summary>
    /// The plate preview of the transform editors (<see cref="IPreviewer"/>): holds the layout, containers, selected
    /// container and matrix, heatmap settings and flashed positions; follows the data hub's layout, containers and flags;
    /// a derived previewer draws them (<see cref="AggregatePlatePreviewer"/>: the 3D plate control or the flat canvas).
    /// </summary>
    public abstract class PlatePreviewerBase : AnalysisViewModelBase, IPreviewer
    {
        protected PlatePreviewerBase(PlugIns.IDependencyContainer container)
            : base(container)
        {
            _heatmapSettings = new HeatmapScaleSettings();
            // Positions are flagged by a click only while the input data may be modified.
            _isReadOnlyPredicate = () => !Permissions.CanModifyInputData;

            DataHub.Layout.UserLayoutChanged += (sender, e) => ShowLayout(DataHub.Layout);
            DataHub.Layout.PlateDataContainerChanged += (sender, e) => ApplyContainer(e.Containers, e.MultipleContainerMode, true);
            DataHub.FlaggedPositionsChanged += (sender, e) => InvokeInUIThread(UpdatePlateControlFlaggedPositions, true);
        }

        #region PROPERTIES

        public abstract FrameworkElement PlateControl { get; }

        public bool IsPlateRendered
        {
            get { return _isPlateRendered; }
            set { Set(ref _isPlateRendered, value); }
        }

        public bool CanFlash
        {
            get { return _canFlash; }
            set
            {
                if (Set(ref _canFlash, value) && !value)
                    ClearFlashedPositions();
            }
        }

        public bool CanFlag
        {
            get { return _canFlag; }
            set { Set(ref _canFlag, value); }
        }

        public int SelectedContainerIndex
        {
            get { return _selectedContainerIndex; }
            set
            {
                if (Set(ref _selectedContainerIndex, value) && PlateControl != null)
                    QueuePlateRedraw(false);
            }
        }

        /// <summary>
        /// The matrix (measurement) of the selected container that is drawn.
        /// </summary>
        public int SelectedMatrixIndex
        {
            get { return _selectedMatrixIndex; }
            set
            {
                if (Set(ref _selectedMatrixIndex, value) && PlateControl != null)
                    HandleUserPlateSelection();
            }
        }

        /// <summary>
        /// Whether the drawn matrix is an endpoint measurement (the only kind the 3D view draws).
        /// </summary>
        public bool IsEndpoint
        {
            get { return _isEndpoint; }
            set { Set(ref _isEndpoint, value); }
        }

        /// <summary>
        /// Whether the 3D view is shown: an endpoint measurement while the 3D view is enabled (a rack only up to
        /// <see cref="MaximumRackSize"/> positions).
        /// </summary>
        public bool Is3DSupported
        {
            get { return _is3DSupported; }
            set { Set(ref _is3DSupported, value); }
        }

        /// <summary>
        /// The user's 3D view setting (the main window's 3D view switch and plate size).
        /// </summary>
        public bool Enable3DView { get; private set; }

        /// <summary>
        /// The largest rack drawn in 3D.
        /// </summary>
        public int MaximumRackSize { get; private set; }

        /// <summary>
        /// Whether kinetic wells are scaled each on its own (else one scale across the plate).
        /// </summary>
        public bool PositionScaleSelected
        {
            get { return _positionScaleSelected; }
            set { Set(ref _positionScaleSelected, value); }
        }

        /// <summary>
        /// Whether the wells are shaded by the heatmap of their values.
        /// </summary>
        public bool IsInHeatmapView
        {
            get { return _isInHeatmapView; }
            set
            {
                if (Set(ref _isInHeatmapView, value) && PlateControl != null)
                    QueuePlateRedraw(false);
            }
        }

        protected ISandbox Sandbox => Container.Resolve<ISandbox>();

        /// <summary>
        /// The protocol's layout settings (its sample types).
        /// </summary>
        protected assayLayouts _layoutDetails => DataHub.Layout.LayoutDetails;

        #endregion

        #region METHODS

        public abstract void InitializePlateControl(LayoutManager layoutManager);

        public abstract void ReInitialize(LayoutManager layoutManager);

        public abstract void ApplyUserLayout(Layout userLayout, bool ignoreVisibility = false, bool skipSameLayouts = false,
            bool useAnimation = false);

        /// <summary>
        /// Takes the containers to draw; the heatmap's scale follows them. Out of multiple container mode only the
        /// first container is shown.
        /// </summary>
        public void ApplyContainer(Containers<double> containers,
            bool multipleContainerMode,
            bool skipSameContainer = false,
            bool executeFromBackground = false)
        {
            if (containers == null || (skipSameContainer && ReferenceEquals(containers, _currentContainers))) return;

            _currentContainers = containers;
            if (!multipleContainerMode || _selectedContainerIndex >= containers.NumContainers)
                _selectedContainerIndex = 0;
            if (_selectedMatrixIndex >= containers.NumMatrices)
                _selectedMatrixIndex = 0;

            if (_currentUserLayout != null && containers.NumContainers > 0 && containers.NumMatrices > 0)
                _heatmapSettings.AdjustSettings(_currentUserLayout, containers, _selectedContainerIndex, _selectedMatrixIndex);

            // Until the plate control is made (the first editor shown) the containers are only kept.
            if (PlateControl == null) return;

            if (executeFromBackground)
                InvokeInUIThread(() => QueuePlateRedraw(false), true);
            else
                QueuePlateRedraw(false);
        }

        /// <summary>
        /// Switches the 3D view on or off as the user's settings say (a rack is drawn in 3D up to the given size).
        /// </summary>
        public void UpdatePlateControlViewMode(bool enable3DView, int rackMaximumSize)
        {
            Enable3DView = enable3DView;
            MaximumRackSize = rackMaximumSize;

            if (PlateControl == null) return;

            HandleUserPlateSelection();
            Toggle3DView(Is3DSupported);
        }

        /// <summary>
        /// Flashes the positions of a sample of the layout (see <see cref="PlatePreviewPositions"/>).
        /// </summary>
        public void FlashPositionsOfType(int typeId, int groupId, LayoutRowCountMeaning groupMeaning, int numberOfReplicates)
        {
            if (_currentUserLayout == null) return;

            FlashPositions(PlatePreviewPositions.OfType(_currentUserLayout, Math.Max(SelectedContainerIndex, 0), typeId,
                groupId, groupMeaning, numberOfReplicates).ToList());
        }

        /// <summary>
        /// Flashes the given positions (1-based) in place of those flashed before.
        /// </summary>
        public void FlashPositions(List<uint> positionIndexes)
        {
            ClearFlashedPositions();
            if (!CanFlash || positionIndexes == null || positionIndexes.Count == 0) return;

            _flashedPositions.AddRange(positionIndexes);
            SetPosIsFlashing(_flashedPositions, true);
        }

        /// <summary>
        /// Shows the given container and matrix and flashes one of its positions (1-based).
        /// </summary>
        public void FlashPosition(int containerIndex, int matrixIndex, int positionIndex)
        {
            _selectedContainerIndex = containerIndex;
            SelectedMatrixIndex = matrixIndex;
            RaisePropertyChanged(nameof(SelectedContainerIndex));
            FlashPositions(new List<uint> { (uint)positionIndex });
        }

        public void ClearFlashedPositions()
        {
            if (_flashedPositions.Count == 0) return;

            SetPosIsFlashing(_flashedPositions.ToList(), false);
            _flashedPositions.Clear();
        }

        /// <summary>
        /// Keeps the formatter of the positions' descriptions (container, matrix and position indexes).
        /// </summary>
        public virtual void SetDescriptionFormatter(Func<int, int, int, string> posDescriptionFormatter)
        {
            _posDescriptionFormatter = posDescriptionFormatter;
        }

        protected abstract void SetKineticScaleType(KineticScalingType type);

        protected abstract void HandleUserPlateSelection(bool skipForcedRedraw = false, bool sizeChanged = false);

        protected abstract void QueuePlateRedraw(bool useAnimation);

        protected abstract void UpdateHeatmapLayoutData(Layout userLayout = null);

        protected abstract void Toggle3DView(bool show3DView);

        protected abstract void SetPosIsFlashing(List<uint> positions, bool isFlashing);

        protected abstract void UpdatePlateControlFlaggedPositions();

        /// <summary>
        /// The flagged positions (1-based) of a container and matrix (both 1-based), as the run details hold them.
        /// </summary>
        protected List<int> GetContainerFlaggedPositions(int containerIndex, int matrixIndex)
        {
            var flagged = DataHub.GetFlaggedPositions();
            if (flagged != null && flagged.TryGetValue(containerIndex, out var matrices) &&
                matrices.TryGetValue(matrixIndex, out var positions))
            {
                return positions.ToList();
            }

            return new List<int>();
        }

        /// <summary>
        /// A click on a position (1-based) of the plate flags it, or unflags it, where the layout lets positions be
        /// flagged; the flag is written as the chart's flags are.
        /// </summary>
        protected void HandlePlateMLBClick(LocationType locationType, int position)
        {
            if (locationType != LocationType.Position || position < 1 || !CanFlag || _isReadOnlyPredicate()) return;

            var reference = new DataPointReference(Math.Max(SelectedContainerIndex, 0), Math.Max(SelectedMatrixIndex, 0),
                position - 1);
            DataHub.SetChartFlagged(FlagReference.FromReference(reference, !DataHub.IsFlagged(reference)));
        }

        /// <summary>
        /// Shows the layout manager's current layout; its positions being known, they may be flashed and flagged.
        /// </summary>
        private void ShowLayout(LayoutManager layoutManager)
        {
            // Without containers there is no plate; until the plate control is made the editor shows the layout.
            if (layoutManager.ActiveContainerCollection == null || PlateControl == null) return;

            var layout = layoutManager.CurrentLayout;
            CanFlash = CanFlag = layout != null;
            ApplyUserLayout(layout, false, true);
        }

        protected T InvokeInUIThread<T>(Func<T> function)
        {
            var dispatcher = DispatcherHelper.UIDispatcher ?? Application.Current?.Dispatcher;
            return dispatcher == null || dispatcher.CheckAccess() ? function() : dispatcher.Invoke(function);
        }

        protected void InvokeInUIThread(Action action, bool invokeAsync)
        {
            var dispatcher = DispatcherHelper.UIDispatcher ?? Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
                action();
            else if (invokeAsync)
                dispatcher.BeginInvoke(action);
            else
                dispatcher.Invoke(action);
        }

        #endregion

        #region FIELDS

        protected Layout _currentUserLayout;
        protected Containers<double> _currentContainers;
        protected readonly HeatmapScaleSettings _heatmapSettings;
        protected readonly List<SampleType> _sampleTypes = new List<SampleType>();
        protected readonly Func<bool> _isReadOnlyPredicate;
        private Func<int, int, int, string> _posDescriptionFormatter;
        private readonly List<uint> _flashedPositions = new List<uint>();
        private bool _isPlateRendered;
        private bool _canFlash;
        private bool _canFlag;
        private int _selectedContainerIndex;
        private int _selectedMatrixIndex;
        private bool _isEndpoint;
        private bool _is3DSupported;
        private bool _positionScaleSelected;
        private bool _isInHeatmapView;

        #endregion
    }

    /// <summary>
    /// The positions a transform editor's selected sample covers on the plate.
    /// </summary>
    public static class PlatePreviewPositions
    {
        /// <summary>
        /// The positions (1-based) of one container holding the given sample type: where the table counts layout
        /// groups, those of the group (its replicates); where it counts replicates (the group number being the
        /// replicate's), that replicate and the next of the given count in each group of the type. A group below 1
        /// (no row) covers none.
        /// </summary>
        public static IEnumerable<uint> OfType(Layout layout, int containerIndex, int typeId, int groupId,
            LayoutRowCountMeaning groupMeaning, int numberOfReplicates)
        {
            if (groupId < 1) return Enumerable.Empty<uint>();

            var positions = layout.GetCorrespondingContainer(containerIndex).IndexedPositions()
                .Where(position => position.TypeId == typeId);

            if (groupMeaning == LayoutRowCountMeaning.LayoutMaxReplicates)
            {
                return positions.GroupBy(position => position.Group)
                    .SelectMany(group => group.Skip(groupId - 1).Take(Math.Max(numberOfReplicates, 1)))
                    .Select(position => position.Index);
            }

            return positions.Where(position => position.Group == groupId).Select(position => position.Index);
        }
    }
}
