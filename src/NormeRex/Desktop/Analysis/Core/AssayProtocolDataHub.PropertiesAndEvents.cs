using ImportWizard;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Helpers;
using NormeRex.Desktop.Analysis.Package;
using NormeRex.Desktop.Performance;
using NormeRex.MatrixTransform.EditorControl;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Launcher;
using NormeRex.PlugIns.Packages;
using NormeRex.PlugIns.Scripts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Desktop.Analysis.Core
{
    public sealed partial class AssayProtocolDataHub : MarshalByRefObject, IFlagging, ISections, IMatrixTransformAnalysisOperations, IAssayContent, IMeasurementsOperations, IDisposable
    {
        internal HubState State => state;

        #region Public properties

        /// <summary>
        /// Whether or not a template has been opened.
        /// </summary>
        public bool TemplateOpened
        {
            get { return isCalculating; }
            set { isCalculating = value; }
        }

        /// <summary>
        /// The current version of the analysis.
        /// </summary>
        public IAssayPackageResultsVersion CurrentResultsVersion
        {
            get { return currentResultsVersion; }
            private set { currentResultsVersion = value; }
        }

        /// <summary>
        /// The latest version of the analysis.
        /// </summary>
        public IAssayPackageResultsVersion LatestResultsVersion => Package.Results?.Latest;

        /// <summary>
        /// The mode of the Assay.
        /// </summary>
        public assayLayoutsType AssayMode => Assay.Layouts.Type;

        /// <summary>
        /// Is measurements content changed
        /// </summary>
        public bool IsMeasurementChanged
        {
            get { return isAutoExportEnabled; }
            private set { isAutoExportEnabled = value; }
        }

        /// <summary>
        /// The content folder of the analysis.
        /// </summary>
        public string ContentFolder => Package.Results?.ContentFolder ?? Package.Protocol.ContentFolder;

        #endregion


        #region Events

        /// <summary>
        /// Raised when the matrices or units of the analysis change.
        /// </summary>
        public event EventHandler MatricesUnitsChanged
        {
            add { calculatedHandler += value; }
            remove { calculatedHandler -= value; }
        }

        private void RaiseMatricesUnitsChanged()
        {
            calculatedHandler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised when the contents have been updated by foreign application routine.
        /// </summary>
        public event EventHandler<AnalysisReportUpdatedEventArgs> AnalysisReportUpdated
        {
            add { analysisReportUpdatedHandler += value; }
            remove { analysisReportUpdatedHandler -= value; }
        }

        private void RaiseAnalysisReportUpdated(string resultsFolder, IEnumerable<string> files)
        {
            analysisReportUpdatedHandler?.Invoke(this,
                new AnalysisReportUpdatedEventArgs(resultsFolder, files));
        }

        /// <summary>
        /// Raised when custom export is restricted.
        /// </summary>
        public event EventHandler CustomExportRestricted
        {
            add { sectionsRefreshedHandler += value; }
            remove { sectionsRefreshedHandler -= value; }
        }

        private void RaiseCustomExportRestricted()
        {
            sectionsRefreshedHandler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised when the version of the analysis is required to be changed.
        /// </summary>
        public event EventHandler VersionUpdateRequired
        {
            add { layoutRefreshedHandler += value; }
            remove { layoutRefreshedHandler -= value; }
        }

        private void RaiseVersionUpdateRequired()
        {
            layoutRefreshedHandler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised when the XML source is required to be updated.
        /// </summary>
        public event EventHandler<UpdateReason> XmlSourceUpdateRequired
        {
            add { updateReasonHandler += value; }
            remove { updateReasonHandler -= value; }
        }

        /// <summary>
        /// Callers that pass no reason report DataChanged.
        /// </summary>
        private void RaiseXmlSourceUpdateRequired(UpdateReason updateReason = UpdateReason.DataChanged)
        {
            updateReasonHandler?.Invoke(this, updateReason);
        }

        /// <summary>
        /// Raised when the report templates updated by foreign application routine
        /// </summary>
        public event EventHandler ReportTemplateUpdated
        {
            add { stateChangedHandler += value; }
            remove { stateChangedHandler -= value; }
        }

        private void RaiseReportTemplateUpdated()
        {
            stateChangedHandler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised when the package needs to be recalculated.
        /// </summary>
        public event EventHandler PackageRequiresCalculation
        {
            add { resultsChangedHandler += value; }
            remove { resultsChangedHandler -= value; }
        }

        public void RaisePackageRequiresCalculation()
        {
            resultsChangedHandler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised when a help topic needs to be opened.
        /// </summary>
        public event Action<string> OpenHelpTopicOccured
        {
            add { statusMessageHandler += value; }
            remove { statusMessageHandler -= value; }
        }

        public void OpenHelpTopic(string id)
        {
            statusMessageHandler?.Invoke(id);
        }

        /// <summary>
        /// Raised when the package results version changed.
        /// </summary>
        public event Action ResultsVersionChanged
        {
            add { refreshRequestedHandler += value; }
            remove { refreshRequestedHandler -= value; }
        }

        internal void RaiseResultsVersionChanged()
        {
            refreshRequestedHandler?.Invoke();
        }

        /// <summary>
        /// Raised when the package is signed.
        /// </summary>
        public event EventHandler PackageSigned
        {
            add { measurementsChangedHandler += value; }
            remove { measurementsChangedHandler -= value; }
        }

        private void RaisePackageSigned()
        {
            measurementsChangedHandler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised when a Matrix Transform Analysis actor removed.
        /// </summary>
        public event EventHandler<MTATransformRemovedEventArgs> MTATransformRemoved
        {
            add { transformRemovedHandler += value; }
            remove { transformRemovedHandler -= value; }
        }

        public void RaiseMTATransformRemoved(int uTransformIndex)
        {
            transformRemovedHandler?.Invoke(null, new MTATransformRemovedEventArgs(uTransformIndex));
        }

        /// <summary>
        /// Raised when a Matrix Transform Analysis actor input index changed.
        /// </summary>
        public event EventHandler<MTATransformInputChangedEventArgs> MTATransformInputChanged
        {
            add { transformInputChangedHandler += value; }
            remove { transformInputChangedHandler -= value; }
        }

        public void RaiseMTATransformInputChanged(int uTransformIndex, string uNewMatrixIndex)
        {
            // The matrix names are read fresh from the plug-in XML on every call, in their stored
            // order. That order is what decides the input index below.
            var matrices = ModelSerializer.DeserializeString<MatrixTransformAnalysis>(Assay.PlugIn.Any.OuterXml)
                .Matrices.Select(x => x.Name)
                .ToList();
            // IndexOf gives a zero-based position or -1, so adding one yields a one-based input
            // index, or 0 when the name is not among the matrices. For example, with matrices "A"
            // and "B", "B" gives 2 and "C" gives 0.
            var inputIndex = matrices.IndexOf(uNewMatrixIndex) + 1;
            // Subscribers receive a null sender here and in the other transform and container
            // events, so handlers must take everything they need from the event args.
            transformInputChangedHandler?.Invoke(null, new MTATransformInputChangedEventArgs(uTransformIndex, inputIndex));
        }

        /// <summary>
        /// Raised when a Measurements container count changed.
        /// </summary>
        public event EventHandler<MeasurementsContainerCountChangedEventArgs> MeasurementsContainerCountChanged
        {
            add { containerCountChangedHandler += value; }
            remove { containerCountChangedHandler -= value; }
        }

        public void RaiseMeasurementsContainerCountChanged(int containerCount)
        {
            containerCountChangedHandler?.Invoke(null, new MeasurementsContainerCountChangedEventArgs(containerCount));
        }

        /// <summary>
        /// Raised when the package was edited.
        /// </summary>
        public event Action<bool> PackageEdited
        {
            add { calculatedStateHandler += value; }
            remove { calculatedStateHandler -= value; }
        }

        /// <summary>
        /// With the defaults, the edit counts as external, not results-only, and calculable.
        /// </summary>
        public void RaisePackageEdited(bool internalChanges = false, bool resultsOnlyChanges = false, bool isCalculableChanges = true)
        {
            // Internal edits suspend the state's notifications until the handlers have run. This
            // stops marking the state changed from also publishing state notifications for that
            // edit.
            if (internalChanges)
                State.SuspendNotifications();

            // The state is marked changed before subscribers are told. Handlers therefore already
            // see the changed state.
            State.MarkChanged(resultsOnlyChanges, isCalculableChanges, true);
            calculatedStateHandler?.Invoke(internalChanges);

            // The resume matches the suspend above and keys on the same flag. Any edit that
            // suspends must also reach this line.
            if (internalChanges)
                State.ResumeNotifications();
        }

        #endregion
        /// <summary>
        /// The finalizer runs on the finalizer thread and only when Dispose did not suppress
        /// finalization. Whatever Dispose touches must cope with being reached from there.
        /// </summary>
        ~AssayProtocolDataHub()
        {
            Dispose();
        }

        private void RegisterServices()
        {
            Container.RegisterSingleton<ICustomGroupOperations, CustomGroupOperations>();
            // The custom names are observed on the one custom group operations registered above.
            Container.RegisterFactory<NormeRex.PlugIns.IObservable<ICustomNames>>(c => c.Resolve<ICustomGroupOperations>() as CustomGroupOperations);
            Container.RegisterSingleton<TransformsDataHub>();
            Container.RegisterSingleton<IMatrixTransformAnalysisEditor, TransformsDataHub>();
            // The QC gateway implementation is fixed when services are registered, from
            // GetIsPluginMTA at that moment.
            if (GetIsPluginMTA())
                Container.RegisterSingleton<IProtocolQCGateway, QCResultsReportGateway>();
            else
                Container.RegisterSingleton<IProtocolQCGateway, QCContentReportGateway>();
        }
    }
}
