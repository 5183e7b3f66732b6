/*
 * Keeps the hub's live run details in step with plate, field, container-ID, tweak-source, unit and
 * certification changes, and hands out copies of them for analysis. The plate and field change
 * handlers turn the container contents into text and store it in the run details' raw or field
 * data. They create any missing Assay, UserData and data nodes first, then mark the state changed
 * and push the current version settings. Both handlers do nothing while hasPendingChanges is set.
 * The three events add and remove subscribers with compare-and-swap loops instead of a lock.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using NormeRex.Data.Persistence;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.Data;
using NormeRex.Data.Assays;
using NormeRex.Data.Rack;
using NormeRex.Macro;
using NormeRex.PlugIns;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Packages;
using NormeRex.PlugIns.Scripts;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns.Configuration;
using System.Collections;
using NormeRex.Desktop.Analysis.Models;
using NormeRex.Desktop.Analysis.Package;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Notifications;

namespace NormeRex.Desktop.Analysis.Core
{
    public sealed partial class AssayProtocolDataHub : MarshalByRefObject, IFlagging, ISections, IMatrixTransformAnalysisOperations, IAssayContent, IMeasurementsOperations, IDisposable
    {

        #region Properties

        /// <summary>
        /// Resolved from Container on every access with no cached copy, so each read of
        /// IsPopupAllowed and each Notify call resolves it again.
        /// </summary>
        private PopupNotificationState PopupState
        {
            get { return Container.Resolve<PopupNotificationState>(); }
        }

        /// <summary>
        /// Gates Notify; the setter writes IsEnabled on the resolved state object rather than on a
        /// field of this hub.
        /// </summary>
        public bool IsPopupAllowed
        {
            get { return PopupState.IsEnabled; }
            set { PopupState.IsEnabled = value; }
        }

        /// <summary>
        /// Returns the live instance, so every update below changes hub state directly; outside
        /// callers get copies through GetRunDetails and GetRunDetailsForAnalysis.
        /// </summary>
        private AssayRunDetails RunDetails
        {
            get { return currentRunDetails; }
            set { currentRunDetails = value; }
        }

        private TableDataBuilder TableDataBuilder
        {
            get { return tableDataBuilder; }
            set { tableDataBuilder = value; }
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Occurs when [transform parameter data changed].
        /// </summary>
        public event EventHandler<TransformParameterChangedEventArgs> TransformParameterDataChanged
        {
            // Combines the new handler with a snapshot and swaps it in only if the field still
            // holds that snapshot; if another thread changed it meanwhile, CompareExchange returns
            // the newer value, which differs from comparand, and the loop retries with it.
            add
            {
                EventHandler<TransformParameterChangedEventArgs> transformParameterDataChanged = this.transformParameterChangedHandler;
                EventHandler<TransformParameterChangedEventArgs> comparand;
                do
                {
                    comparand = transformParameterDataChanged;
                    EventHandler<TransformParameterChangedEventArgs> value2 = (EventHandler<TransformParameterChangedEventArgs>) Delegate.Combine(comparand, value);
                    transformParameterDataChanged = System.Threading.Interlocked.CompareExchange(ref this.transformParameterChangedHandler, value2, comparand);
                }
                while (transformParameterDataChanged != comparand);
            }
            // Mirrors add with Delegate.Remove; removing a handler that was never added leaves the
            // list as it is, the swap succeeds and the loop ends after one pass.
            remove
            {
                EventHandler<TransformParameterChangedEventArgs> transformParameterDataChanged = this.transformParameterChangedHandler;
                EventHandler<TransformParameterChangedEventArgs> comparand;
                do
                {
                    comparand = transformParameterDataChanged;
                    EventHandler<TransformParameterChangedEventArgs> value2 = (EventHandler<TransformParameterChangedEventArgs>) Delegate.Remove(comparand, value);
                    transformParameterDataChanged = System.Threading.Interlocked.CompareExchange(ref this.transformParameterChangedHandler, value2, comparand);
                }
                while (transformParameterDataChanged != comparand);
            }
        }

        private void RaiseTransformParameterDataChanged(ITransformParameterHeader header, TableDataRecord data, bool isReset)
        {
            // Copied to a local before the null check so an unsubscribe between the check and the
            // call cannot leave a null delegate to invoke.
            var handler = transformParameterChangedHandler;
            if (handler != null)
            {
                handler(this, new TransformParameterChangedEventArgs(header, data, isReset));
            }
        }

        /// <summary>
        /// Occurs when one or more container IDs have changed
        /// </summary>
        public event EventHandler<ContainerIDsChangedEventArgs> ContainerIDsChanged
        {
            // Same compare-and-swap loop as TransformParameterDataChanged, applied to
            // containerIdsChanged.
            add
            {
                EventHandler<ContainerIDsChangedEventArgs> containerIDsChanged = this.containerIdsChanged;
                EventHandler<ContainerIDsChangedEventArgs> comparand;
                do
                {
                    comparand = containerIDsChanged;
                    EventHandler<ContainerIDsChangedEventArgs> value2 = (EventHandler<ContainerIDsChangedEventArgs>) Delegate.Combine(comparand, value);
                    containerIDsChanged = System.Threading.Interlocked.CompareExchange(ref this.containerIdsChanged, value2, comparand);
                }
                while (containerIDsChanged != comparand);
            }
            remove
            {
                EventHandler<ContainerIDsChangedEventArgs> containerIDsChanged = this.containerIdsChanged;
                EventHandler<ContainerIDsChangedEventArgs> comparand;
                do
                {
                    comparand = containerIDsChanged;
                    EventHandler<ContainerIDsChangedEventArgs> value2 = (EventHandler<ContainerIDsChangedEventArgs>) Delegate.Remove(comparand, value);
                    containerIDsChanged = System.Threading.Interlocked.CompareExchange(ref this.containerIdsChanged, value2, comparand);
                }
                while (containerIDsChanged != comparand);
            }
        }

        /// <summary>
        /// Passes the array to the event args as given, so listeners get the same array instance
        /// the caller built.
        /// </summary>
        internal void RaiseContainerIdsChanged(string[] ids)
        {
            var handler = containerIdsChanged;
            if (handler != null)
            {
                handler(this, new ContainerIDsChangedEventArgs(ids));
            }
        }

        /// <summary>
        /// Occurs when one or more tweak sources have changed
        /// </summary>
        public event EventHandler<TweakSourcesChangedEventArgs> TweakSourcesChanged
        {
            // Same compare-and-swap pattern for the tweak-source subscribers.
            add
            {
                EventHandler<TweakSourcesChangedEventArgs> tweakSourcesChanged = this.tweakSourcesChanged;
                EventHandler<TweakSourcesChangedEventArgs> comparand;
                do
                {
                    comparand = tweakSourcesChanged;
                    EventHandler<TweakSourcesChangedEventArgs> value2 = (EventHandler<TweakSourcesChangedEventArgs>) Delegate.Combine(comparand, value);
                    tweakSourcesChanged = System.Threading.Interlocked.CompareExchange(ref this.tweakSourcesChanged, value2, comparand);
                }
                while (tweakSourcesChanged != comparand);
            }
            remove
            {
                EventHandler<TweakSourcesChangedEventArgs> tweakSourcesChanged = this.tweakSourcesChanged;
                EventHandler<TweakSourcesChangedEventArgs> comparand;
                do
                {
                    comparand = tweakSourcesChanged;
                    EventHandler<TweakSourcesChangedEventArgs> value2 = (EventHandler<TweakSourcesChangedEventArgs>) Delegate.Remove(comparand, value);
                    tweakSourcesChanged = System.Threading.Interlocked.CompareExchange(ref this.tweakSourcesChanged, value2, comparand);
                }
                while (tweakSourcesChanged != comparand);
            }
        }

        private void RaiseTweakSourcesChanged(Dictionary<string, string> sources)
        {
            var handler = tweakSourcesChanged;
            if (handler != null)
            {
                handler(this, new TweakSourcesChangedEventArgs(sources));
            }
        }

        #endregion

        #region Event Handlers

        private void OnPlateAllChanged(object sender, PlateAllChangeEventArgs args)
        {
            // While changes are pending, the event leaves the run details, layout, transform
            // parameters and change state untouched.
            if (hasPendingChanges)
            {
                return;
            }

            string data = PmcExtensions.Format(args.Containers, Measurements, false, default(ExportType), false);
            // Logs at most the first 40 characters; Math.Min keeps Substring in range, so a
            // 12-character string is logged whole.
            Log.Debug("Updating run details measurements:\n\"" + data.Substring(0, Math.Min(40, data.Length)) + "\"...");

            // Missing nodes are built top-down so the assignments below never meet a null parent;
            // a newly created RawData starts in grid mode.
            if (RunDetails.Assay == null)
            {
                RunDetails.Assay = new AssayRunDetailsAssay() { ArrayTransNums = "" };
            }
            if (RunDetails.Assay.UserData == null)
            {
                RunDetails.Assay.UserData = new AssayRunDetailsAssayUserData();
            }
            if (RunDetails.Assay.UserData.RawData == null)
            {
                RunDetails.Assay.UserData.RawData = new AssayRunDetailsAssayUserDataRawData() { IsGridMode = true };
            }

            RunDetails.Assay.UserData.RawData.Contents.Value = data;
            RunDetails.Assay.UserData.RawData.NumPlates = args.Containers.Count;
            RunDetails.Assay.UserData.RawData.MatrixNames = AssayDataHelpers.PackMatrixNames(args.Containers, Measurements);

            // The layout is rewritten only when the change is not data-only. Multiple layouts or
            // rack mode store the structured UserLayout and blank Data; otherwise the layout is
            // stored as CSV in Data and UserLayout is cleared, so only one of the two forms is
            // kept.
            if (args.ContainerChange != ContainerChange.Data)
            {
                UserLayoutType userLayout = args.Layout.ToUserLayoutTypeSequence(args.Containers.NumPositions);
                if (RunDetails.Assay.UserData.Layout.IsMultiple || Parameters.RackMode)
                {
                    RunDetails.Assay.UserData.Layout.UserLayout = userLayout;
                    RunDetails.Assay.UserData.Layout.Data = "";
                }
                else
                {
                    RunDetails.Assay.UserData.Layout.UserLayout = null;
                    RunDetails.Assay.UserData.Layout.Data = UserLayoutHelpers.ConvertToCsvData(userLayout);
                }
            }

            // Metadata is replaced only when some is supplied; a null or empty Meta keeps the
            // previously stored entries rather than clearing them.
            if (args.Meta != null && args.Meta.Any())
            {
                RunDetails.Assay.UserData.RawData.Meta = args.Meta.Select(meta => new MetaDataData() { LongName = meta.LongName, ShortName = meta.ShortName, Value = meta.Value }).ToArray();
            }

            // Transform parameters are reprocessed against the new layout and containers before
            // heatmap settings are adjusted and the change is recorded and pushed;
            // IsMeasurementChanged is set last.
            ProcessTransformParameters(args.Layout.ToLayoutSequence(args.Containers.NumPositions), args.Containers);
            HeatmapSettings.AdjustSettings(Layout.CurrentLayout, args.Containers, -1, -1, false);
            State.MarkChanged(false, true, true);
            PushCurrentVersionSettings(false, false);
            IsMeasurementChanged = true;
        }

        private void OnPlateFieldContainerChanged(object sender, PlateFieldContainerChangedEventArgs args)
        {
            if (hasPendingChanges)
            {
                return;
            }
            // A null container set leaves the stored field data as it was; unlike the plate
            // handler, this path touches neither layout, metadata nor IsMeasurementChanged.
            if (args.Containers == null)
            {
                return;
            }

            string data = PmcExtensions.Format(args.Containers, Measurements, false);

            if (RunDetails.Assay == null)
            {
                RunDetails.Assay = new AssayRunDetailsAssay() { ArrayTransNums = "" };
            }
            if (RunDetails.Assay.UserData == null)
            {
                RunDetails.Assay.UserData = new AssayRunDetailsAssayUserData();
            }
            if (RunDetails.Assay.UserData.FieldData == null)
            {
                RunDetails.Assay.UserData.FieldData = new AssayRunDetailsAssayUserDataFieldData();
            }

            // Matrix names and contents are both rebuilt from the same containers, so they
            // describe the same field matrices.
            AssayRunDetailsAssayUserDataFieldDataMatrix[] matrixNames = AssayDataHelpers.PackMatrixNames(args.Containers, Measurements);
            RunDetails.Assay.UserData.FieldData.MatrixNames = matrixNames;
            RunDetails.Assay.UserData.FieldData.Contents.Value = data;
            State.MarkChanged(false, true, true);
            PushCurrentVersionSettings(false, false);
        }

        #endregion

        #region Public Methods

        public void UpdateRunDetailsFieldData(string[] data, int fieldDataIndex)
        {
            // Pads the values with the field matrix's default until they cover the total position
            // count, then slices them per container. If the total is 192, each container has 96
            // positions and 150 values arrive, 42 defaults are added; container 0 gets values 0–95
            // and container 1 gets 96–191.
            var values = new List<string>(data);
            int positions = Layout.ActiveContainerCollection.NumPositions;
            while (values.Count < Layout.GetTotalPositionsForFirstMatrixInAllContainers())
            {
                // The index is checked only inside the padding loop, so this exception is thrown
                // only when padding is needed.
                if (fieldDataIndex >= Measurements.FieldMatrices.Length)
                {
                    throw new ArgumentException(string.Format("Field matrix with index '{0}' does not exist.", fieldDataIndex));
                }
                values.Add(Measurements.FieldMatrices[fieldDataIndex].GetFieldDataDefaultValue());
            }

            // Re-parses the stored field text, replaces one field column in each container and
            // hands the result to Layout; this method writes no run-details field itself.
            FieldContainers fieldContainers = PmcFieldDataParser.Parse(RunDetails.Assay.UserData.FieldData.Contents.Value, Measurements, positions);
            for (int index = 0; index < fieldContainers.Count; index++)
            {
                // Skip and Take yield fewer items instead of throwing when values run short for
                // the last container.
                IEnumerable<string> containerValues = values.Skip(index * positions).Take(positions);
                fieldContainers[index][fieldDataIndex] = new Matrix1D<string>(containerValues.Select(value => new Position1D<string>(value)));
            }
            Layout.UpdateFieldContainerOutput(fieldContainers);
        }

        public void UpdateRunDetailsContainerIDs(IEnumerable<string> containerIDs)
        {
            // A null sequence is treated as empty, which stores an empty ContainerIDs array.
            string[] ids = (containerIDs ?? Enumerable.Empty<string>()).ToArray();

            if (RunDetails.Assay == null)
            {
                RunDetails.Assay = new AssayRunDetailsAssay() { ArrayTransNums = "" };
            }
            if (RunDetails.Assay.UserData == null)
            {
                RunDetails.Assay.UserData = new AssayRunDetailsAssayUserData();
            }

            RunDetails.Assay.UserData.ContainerIDs = ids.Select(id => new AssayRunDetailsAssayUserDataContainer() { Name = id }).ToArray();
            State.MarkChanged(false, true, true);
            PushCurrentVersionSettings(false, false);
            // Listeners receive what GetContainerIDs reports after the update rather than the ids
            // array just stored.
            RaiseContainerIdsChanged(GetContainerIDs());
        }

        public void UpdateRunDetailsTweakSource(Dictionary<string, string> sources)
        {
            // Unlike the other updaters, this one creates no missing nodes, so Assay and UserData
            // must already exist; the whole Tweaks array is replaced and TweakSourcesChanged is
            // not raised here.
            RunDetails.Assay.UserData.Tweaks = sources.Select(source => new AssayRunDetailsAssayUserDataSource() { Name = source.Key, Value = source.Value }).ToArray();
            State.MarkChanged(false, true, true);
            PushCurrentVersionSettings(false, false);
        }

        public void UpdateMatricesUnits(NormeRex.Data.Xml.Matrix[] matrices)
        {
            // Units are matched by index, so a batch of a different length is ignored as a whole.
            if (Measurements.Matrices.Length != matrices.Length)
            {
                return;
            }

            bool changed = false;
            for (int index = 0; index < Measurements.Matrices.Length; index++)
            {
                // A null unit keeps the existing one; the event is raised once when any unit is
                // assigned, even if the new value equals the old.
                if (matrices[index].Units != null)
                {
                    Measurements.Matrices[index].Units = matrices[index].Units;
                    changed = true;
                }
            }

            if (changed)
            {
                RaiseMatricesUnitsChanged();
            }
        }

        public void Notify(string content, string header = "NormeRex", NotificationType type = default(NotificationType), NotificationOptions overrideOptions = null)
        {
            // When popups are disabled the message is dropped without being queued or logged.
            if (IsPopupAllowed)
            {
                PopupNotificationService.Show(content, header, type, overrideOptions);
            }
        }

        /// <summary>
        /// Returns a copy of the Run Details
        /// </summary>
        /// <returns></returns>
        public AssayRunDetails GetRunDetails()
        {
            return RunDetails.CreateCopy();
        }

        public AssayRunDetails GetRunDetailsForAnalysis()
        {
            // Security flags and their Specified companions are stamped from SecurityManager on
            // the copy only, so the live run details keep their stored values.
            AssayRunDetails result = RunDetails.CreateCopy();
            result.Assay.UserData.AnalysisOptions.IsEnhancedSecurityEnabled = result.Assay.UserData.AnalysisOptions.IsEnhancedSecurityEnabledSpecified = SecurityManager.IsEnabled;
            result.Assay.UserData.AnalysisOptions.IsImportRequiredCertificate = result.Assay.UserData.AnalysisOptions.IsImportRequiredCertificateSpecified = SecurityManager.CanPerformOperation(Operations.ImportMeasurementRequiresCertification);
            // Container IDs are filled from GetContainerIDs only when the run details hold none,
            // and only in the returned copy.
            if (result.Assay.UserData.ContainerIDs == null)
            {
                result.Assay.UserData.ContainerIDs = GetContainerIDs().Select(id => new AssayRunDetailsAssayUserDataContainer(){ Name = id }).ToArray();
            }
            return result;
        }

        public string GetProtocolOriginalFileName()
        {
            // A package opened as a protocol always reports its protocol name; otherwise the
            // stored original file name wins, falling back to the package's protocol name when
            // that is null.
            if (!Package.IsOpenedAsProtocol)
            {
                return RunDetails.Assay.ProtocolOriginalFileName ?? Package.ProtocolName;
            }
            return Package.ProtocolName;
        }

        public TableDataRecord GetTransformParameterDataByHeader(ITransformParameterHeader header)
        {
            return GetTransformParameterDataById(header.Id);
        }

        public TableDataRecord GetTransformParameterDataById(string id)
        {
            // Uses the dictionary indexer, so an unknown id throws KeyNotFoundException instead of
            // returning null.
            return headerDataById[id];
        }

        public void ApplyCertificationMetaData(MetaDataData[] certificationMetaData)
        {
            // Certified only when metadata is supplied, security is enabled and the import
            // operation requires certification; with security disabled and non-null metadata the
            // flag is false.
            bool isCertified = certificationMetaData != null
                && SecurityManager.IsEnabled
                && SecurityManager.CanPerformOperation(Operations.ImportMeasurementRequiresCertification);

            RunDetails.Assay.UserData.AnalysisOptions.IsImportFileCertified = RunDetails.Assay.UserData.AnalysisOptions.IsImportFileCertifiedSpecified = isCertified;
            // The metadata is stored whatever isCertified is, and a null argument clears what was
            // stored before.
            RunDetails.Assay.UserData.RawData.CertificationMetaData = certificationMetaData;
            State.MarkChanged(false, true, true);
            PushCurrentVersionSettings(false, false);
        }

        public string GetNotes()
        {
            // Missing RunNotes yield an empty string; existing notes are returned as stored, null
            // included.
            if (RunDetails.Assay.UserData.RunNotes == null)
            {
                return string.Empty;
            }
            return RunDetails.Assay.UserData.RunNotes.Notes;
        }
        #endregion
    }
}
