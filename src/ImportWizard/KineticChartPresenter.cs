/*
 * Presents a kinetic analysis chart control and keeps its point flags, range selectors and scale
 * selectors in step with the analysis data hub resolved from the dependency container. The
 * constructor reads the transform and container indexes from the chart file name, shows library
 * buttons according to the transform's class, and subscribes to control and hub events. Flags
 * travel both ways: hub flag events clear the chart's flags and reapply the hub's flags for this
 * chart's matrices, while a flag the user toggles on the chart is converted, checked and sent to
 * the hub, and reverted on the chart if refused. The shared _isUpdatingFlaggedPoints field stops
 * each direction from re-triggering the other. Moving a range selector rewrites the transform's
 * XMin or XMax in the saved configuration.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NormeRex.PlugIns;
using GalaSoft.MvvmLight.Threading;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.AnalysisControls;
using NormeRex.Desktop.AnalysisControls.CustomEventArgs;
using AnalysisControl = NormeRex.Desktop.AnalysisControls.AnalysisControl;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Saam;
using SaamMessageType = NormeRex.PlugIns.Saam.SaamMessageType;
using NormeRex.PlugIns.Interfaces.Analysis;

namespace ImportWizard
{
    internal class KineticChartPresenter : ControlTabViewModel<AnalysisControl>
    {
        /// <summary>
        /// Reentrancy guard, set while this presenter changes flags itself, so flag events raised
        /// meanwhile by the control or the hub are ignored.
        /// </summary>
        private bool _isUpdatingFlaggedPoints;
        /// <summary>
        /// False when the file name gave no transform (index -1) or after ClearInvalidFlags;
        /// TransformIndex then reads -1 and hub flagged-point events are not applied.
        /// </summary>
        private bool _hasValidFlagging;
        private readonly AssayConfigLoader mContent;
        /// <summary>
        /// Once set by ClearInvalidFlags, FlagChange stops sending user flag edits to the hub and
        /// reverts every one of them on the chart.
        /// </summary>
        private bool mIsFlaggingUnbounded;
        /// <summary>
        /// Raw index from the file name, seen through TransformIndex only while flagging is valid;
        /// users subtract one before indexing the configuration's transform list.
        /// </summary>
        private int _transformIndex;
        private readonly int _containerIndex;
        /// <summary>
        /// SetPointFlags matches a point's zero-based Matrix plus one against these, so a point in
        /// matrix 0 is shown when the list holds 1; the single -1 used without a transform matches
        /// no such point.
        /// </summary>
        private readonly List<int> mMatrixIndexes;
        private readonly IDependencyContainer _container;

        public event Action<int, int> TransformSettingsChanged;
        public event Action<int> ChartTransformChanged;

        public KineticChartPresenter(IDependencyContainer container, string groupName, AnalysisControl control, string filename) :
            base(groupName, control)
        {
            if (container == null) throw new ArgumentNullException("container");
            _container = container;

            mContent = container.Resolve<AssayConfigLoader>();

            ChartHelpers.GetParametersFromChartFileName(filename, out int transformIndex, out int containerIndex);
            // Without the MTA plugin every chart uses container 1.
            _containerIndex = DataHub.GetIsPluginMTA() ? containerIndex : 1;

            TransformIndex = transformIndex;
            _hasValidFlagging = (transformIndex != -1);
            var matrixIndexes = _hasValidFlagging ? DataHub.GetInputMatrixIndexForTransform(transformIndex) : new List<int> {-1};
            mMatrixIndexes = matrixIndexes;

            var mtaTransformClassName = DataHub.GetMTATransformClassName(TransformIndex);
            if (mtaTransformClassName.HasValue)
            {
                if (mtaTransformClassName.Value == ClassName.StandardCurveFit || mtaTransformClassName.Value == ClassName.GeneralCurveFit) 
                {
                    Content.SaveToLibraryButtonVisibility = System.Windows.Visibility.Visible;
                }
            }

            // The lifted comparison is false when the class name is null, so no HasValue check is
            // needed here.
            if (mtaTransformClassName == ClassName.StandardCurveFitFromLibrary)
            {
                Content.LibraryCurveDetailsButtonVisibility = System.Windows.Visibility.Visible;
            }            

            Content.PointFlagChanged += HandleChartControlFlagChange;
            Content.SelectorPositionChanged += OnSelectorPositionChanged;
            Content.SaveToLibraryClick += OnSaveToLibraryClick;
            Content.LibraryCurveDetailsClick += OnLibraryCurveDetailsClick;
            Content.ScaleChanged += OnXScaleSelectorXAxisTimeChanged;

            DataHub.FlaggedPositionsChanged += DataHub_FlaggedPositionsChanged;
            DataHub.FlaggedPointChanged += OnFlaggedPointChange;

            DataHub.XmlSourceUpdateRequired += OnXmlRequiredUpdate;
        }

        private AssayConfigLoader AssayContent => mContent;

        private bool IsFlaggingUnbounded { get => mIsFlaggingUnbounded; set => mIsFlaggingUnbounded = value; }

        /// <summary>
        /// After ClearInvalidFlags this returns -1 while _transformIndex keeps its value, so later
        /// lookups using TransformIndex - 1 use -2 and ElementAtOrDefault yields null.
        /// </summary>
        public int TransformIndex { get => _hasValidFlagging ? _transformIndex : -1; private set => _transformIndex = value; }
        public int ContainerIndex => _containerIndex;
        public List<int> MatrixIndexes { get => mMatrixIndexes; }
        private IDependencyContainer Container => _container;
        /// <summary>
        /// Each of these members resolves its service from the container on every access instead of
        /// caching it.
        /// </summary>
        private AssayProtocolDataHub DataHub => Container.Resolve<AssayProtocolDataHub>();
        private ISaamProvider SaamProvider => Container.Resolve<ISaamProvider>();
        private ITransformScaleOperations TransformScaleOperations => Container.Resolve<ITransformScaleOperations>();
        private ILog Log => Container.Resolve<ILog>();


        /// <summary>
        /// Recomputes both scale selector states when the hub asks for an XML update and applies
        /// them on the UI thread, directly if already there, otherwise queued.
        /// </summary>
        private void OnXmlRequiredUpdate(object sender, UpdateReason reason)
        {
            if (Content == null) return;
            
            string matrixName = GetMTAMatrixNameForControl(TransformIndex);
            var extendedMatrixScale = TransformScaleOperations.GetMatrixScale(matrixName);
            // The scale store is indexed from zero, hence TransformIndex - 1.
            var extendedTransformScale = TransformScaleOperations.GetTransformScale(TransformIndex - 1);

            DispatcherHelper.CheckBeginInvokeOnUI(() => { Content.UpdateScaleSelectorsState(extendedTransformScale, extendedMatrixScale); });
        }

        ~KineticChartPresenter()
        {
            Dispose();
        }

        private void OnSaveToLibraryClick()
        {
            TransformSettingsChanged?.Invoke(TransformIndex, ContainerIndex);
        }       
        
        private void OnLibraryCurveDetailsClick()
        {
            ChartTransformChanged?.Invoke(TransformIndex);
        }

        /// <summary>
        /// Marks flagging invalid and unbounded, then clears every chart flag; the guard makes the
        /// control's flag events raised by the clearing be ignored, and the warning appears only
        /// when UnflagAllPoints reports a change.
        /// </summary>
        public void ClearInvalidFlags()
        {
            _hasValidFlagging = false;
            _isUpdatingFlaggedPoints = true;
            IsFlaggingUnbounded = true;

            if (Content.UnflagAllPoints())
            {
                SaamProvider.Display(KnownNotifications.AnalysisControlInvalidFlagsRemoved, SaamMessageType.Warning, true, false,
                    "A change in the analysis configuration has invalidated previous flag settings. Invalid flags have been removed");
            }

            _isUpdatingFlaggedPoints = false;
        }

        /// <summary>
        /// Takes the first input matrix id of the transform at transformIndex - 1 (transform 2
        /// reads Transform[1]), then returns the name of the raw matrix whose id ends with that id;
        /// any missing step gives null.
        /// </summary>
        private string GetMTAMatrixNameForControl(int transformIndex)
        {
            MatrixTransformAnalysis mtaConfig = DataHub.GetMTAConfig();

            var name = mtaConfig?.Transforms?.Transform?.ElementAtOrDefault(transformIndex - 1)?.Matrices.Input.ElementAtOrDefault(0)?.Id;

            if (name != null)
            {
                var matrix = mtaConfig.Raw.FirstOrDefault(rm => rm.Id.EndsWith(name));

                return matrix?.Name;
            }

            return null;
        }

        /// <summary>
        /// Replaces the chart's flags with the hub's flagged point references, but only while
        /// flagging is valid and no other update is running; failures are logged, not thrown.
        /// </summary>
        private void OnFlaggedPointChange()
        {
            try
            {
                if (!_isUpdatingFlaggedPoints && _hasValidFlagging)
                {
                    _isUpdatingFlaggedPoints = true;

                    try
                    {
                        bool unflagged = Content.UnflagAllPoints();
                        this.SetFlaggedDataPoints();
                    }
                    finally
                    {
                        _isUpdatingFlaggedPoints = false;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("Failed to apply flagged points on chart control.", e);
            }
        }

        /// <summary>
        /// Same replacement for flagged positions, without the valid-flagging check; the inner
        /// finally resets the guard even when applying fails.
        /// </summary>
        private void DataHub_FlaggedPositionsChanged(object sender, FlaggedPositionsChangedEventArgs e)
        {
            try
            {
                if (_isUpdatingFlaggedPoints)
                {
                    return;
                }

                _isUpdatingFlaggedPoints = true;

                try
                {
                    bool unflagged = Content.UnflagAllPoints();
                    this.SetFlaggedPositions();
                }
                finally
                {
                    _isUpdatingFlaggedPoints = false;
                }

            }
            catch (Exception ex)
            {
                Log.Error("Failed to apply flagged position on chart control.", ex);
            }
        }

        private void SetFlaggedDataPoints()
        {
            var points = DataHub.GetRunDetails().GetFlaggedPointsReferences().ToArray();
            SetPointFlags(points);
        }

        private void SetFlaggedPositions()
        {
            var points = DataHub.GetRunDetails().GetFlaggedPositionsReferences().ToArray();
            SetPointFlags(points);
        }

        /// <summary>
        /// With the MTA plugin only points of this chart's input matrices are kept; without it all
        /// points are set flagged.
        /// </summary>
        private void SetPointFlags(IEnumerable<DataPointReference> points)
        {
            var matrixIndexes = DataHub.GetIsPluginMTA() ? points.Where(p => MatrixIndexes.Contains(p.Matrix + 1)) : points;

            foreach (var point in matrixIndexes)
            {
                Content.SetFlag(FlagReference.FromReference(point, true));
            }
        }

        private void OnSelectorPositionChanged(object sender, SelectorPositionChangedEventArgs e)
        {
            UpdateTransformProperties(e.Type, e.XCoordinate);
        }

        private void OnXScaleSelectorXAxisTimeChanged(object sender, MatrixXAxisTimeViewType viewType)
        {
            TransformScaleOperations.SetTransformScale(TransformIndex - 1, viewType);
        }

        /// <summary>
        /// Ignores events caused by this presenter's own flag updates; RaiseChanged runs only when
        /// the hub accepted the flag.
        /// </summary>
        private void HandleChartControlFlagChange(object sender, ChartFlagChangedEventArgs e)
        {
            if (_isUpdatingFlaggedPoints || e.FlagReference == null)
            {
                return;
            }

            _isUpdatingFlaggedPoints = true;

            var flagChanged = FlagChange(e.FlagReference);

            _isUpdatingFlaggedPoints = false;

            if (flagChanged)
            {
                RaiseChanged();
            }
        }

        /// <summary>
        /// Without the MTA plugin the reference is first mapped to MTA indexing. A protocol older
        /// than 10.3, unbounded flagging or a refusal by the hub each show a warning and undo the
        /// toggle on the chart, returning false.
        /// </summary>
        private bool FlagChange(FlagReference flagReference)
        { 
            if (!DataHub.GetIsPluginMTA())
            {
                flagReference = ConvertPMCFlaggingToMTA(flagReference);
            }

            bool success = false;

            if (!ValidOriginalVersion())
            {
                NotifyDifferentVersion();

                SetChartFlaggingForFlagReference(flagReference);

                return false;
            }
            
            if (!IsFlaggingUnbounded)
            {
                success = DataHub.SetChartFlagged(flagReference);
            }

            if (success)
            {
                return true;
            }

            NotifyFlaggingNotValid();
            
            SetChartFlaggingForFlagReference(flagReference);

            return false;
        }

        /// <summary>
        /// Flagging needs the analysis to have been created with protocol version 10.3 or later.
        /// </summary>
        private bool ValidOriginalVersion()
        {
            return VersionComparer.IsAtLeast(AssayContent.OriginalProtocolVersion, new Version(10, 3));
        }

        private void NotifyDifferentVersion()
        {
            SaamProvider.Display(KnownNotifications.AnalysisControlInvalidFlagging, SaamMessageType.Warning, true, false,
                "This analysis was originally created in a previous version, to proceed with data flagging the analysis must first be recalculated.");
        }

        private void NotifyFlaggingNotValid()
        {
            SaamProvider.Display(KnownNotifications.AnalysisControlInvalidFlagging, SaamMessageType.Warning, true, false,
                "A change in the analysis configuration means that this flag operation is not possible. Please calculate your new analysis settings.");
        }

        /// <summary>
        /// Negative container or matrix values are replaced: container becomes ContainerIndex - 1
        /// (1 gives 0) and matrix becomes 0; position and flag state pass through unchanged.
        /// </summary>
        private FlagReference ConvertPMCFlaggingToMTA(FlagReference flagReference)
        {
            int pmcToMTAContainer = flagReference.Container < 0 ? ContainerIndex - 1 : flagReference.Container;
            int pmcToMTAMatrix = flagReference.Matrix < 0 ? 0 : flagReference.Matrix;

            return new FlagReference(pmcToMTAContainer, pmcToMTAMatrix, flagReference.Position, flagReference.FlagState);
        }

        /// <summary>
        /// Sets the flag to the opposite of the requested state, undoing the user's toggle on the
        /// chart.
        /// </summary>
        private void SetChartFlaggingForFlagReference(FlagReference flaggingref)
        {
            Content.SetFlag(FlagReference.FromReference(flaggingref, !flaggingref.FlagState));
        }

        /// <summary>
        /// Failures while saving selector positions are logged, so a bad configuration never
        /// escapes into the control's event handler.
        /// </summary>
        private void UpdateTransformProperties(KineticSubsetSelectorType selectorType, double x)
        {
            Log.Debug($"UpdateTransformProperties({TransformIndex}, {selectorType}, {x})");

            try
            {
                UpdateTransformSettings(selectorType, x);
            }
            catch (Exception e)
            {
                Log.Error($"Failed to update transform settings in accordance with Chart{TransformIndex} changes.", e);
            }
        }

        /// <summary>
        /// Edits the configuration through the hub's modify-and-save callback, then reports the
        /// package as edited.
        /// </summary>
        private void UpdateTransformSettings(KineticSubsetSelectorType selectorType, double x)
        {
            DataHub.ModifyAndSaveConfig(it => UpdateTransformSettings(it, selectorType, x));
            DataHub.RaisePackageEdited(false, false, true);
        }

        /// <summary>
        /// Only transforms whose settings are XYRangedBase take a range; other settings, a missing
        /// transform or other selector types leave the configuration unchanged. The invariant
        /// culture writes 2.5 as "2.5" whatever the user's locale.
        /// </summary>
        private void UpdateTransformSettings(MatrixTransformAnalysis config, KineticSubsetSelectorType selectorType, double x)
        {
            object mtaProperties = config?.Transforms?.Transform?.ElementAtOrDefault(TransformIndex - 1)?.Settings?.Item;

            XYRangedBase properties = mtaProperties as XYRangedBase;

            if (properties == null)
            {
                return;
            }

            string valueAsString = x.ToString(CultureInfo.InvariantCulture);

            switch (selectorType)
            {
                case KineticSubsetSelectorType.LowBorder:
                    properties.XMin = valueAsString;
                    break;
                case KineticSubsetSelectorType.HighBorder:
                    properties.XMax = valueAsString;
                    break;
            }
        }

        /// <summary>
        /// Detaches the control handlers and disposes the control, then detaches from the hub; any
        /// exception from resolving or detaching the hub is swallowed so base.Cleanup still runs.
        /// </summary>
        protected override void Cleanup()
        {
            if (Content != null)
            {
                Content.PointFlagChanged -= HandleChartControlFlagChange;
                Content.SelectorPositionChanged -= OnSelectorPositionChanged;
                Content.Dispose();
            }

            try
            {
                if (DataHub != null)
                {
                    DataHub.FlaggedPositionsChanged -= DataHub_FlaggedPositionsChanged;
                    DataHub.FlaggedPointChanged -= OnFlaggedPointChange;
                    DataHub.XmlSourceUpdateRequired -= OnXmlRequiredUpdate;
                }
            }
            catch
            {
            }

            base.Cleanup();
        }
    }
}
