/*
 * Builds the parameter objects handed to event scripts from services resolved once out of a
 * dependency container. GetEventParameters fills the requested parameter type with UI helpers,
 * paths and data hub sections, then attaches processor data chosen by event type. For the loaded
 * event it rebuilds processor data from a saved evaluation result file when the latest results
 * have one; otherwise, and for every other listed event, it derives it from the hub's
 * configuration XML and active layout. Flagging, QC settings and an evaluator facade over a fresh
 * analysis context always travel with that processor data.
 */
namespace NormeRex.Desktop.Analysis.Core.Scripting
{
    using System;
    using System.IO;
    using NormeRex.Analysis.Context;
    using NormeRex.Common;
    using NormeRex.Data;
    using NormeRex.Data.Analysis;
    using NormeRex.Data.Roslyn;
    using NormeRex.Data.Xml;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.IO;
    using NormeRex.PlugIns.Interfaces;
    using NormeRex.PlugIns.Logging;
    using NormeRex.PlugIns.Packages;
    using NormeRex.PlugIns.Saam;
    using NormeRex.PlugIns.Scripts;
    using NormeRex.Scripting.Events;
    using NormeRex.Scripting.Events.EventModelParameters;
    using NormeRex.Scripting.Events.EventModels;

    /// <summary>
    /// Parameters required to configure event script models.
    /// </summary>
    public class AnalysisEventParametersSource : IEventParametersSource
    {
        private readonly IDependencyContainer container;

        private readonly IAssayData assayData;

        private readonly ISaamProvider saamProvider;

        private readonly AssayProtocolDataHub dataHub;

        private readonly IScriptFolderData scriptFolderData;

        private readonly IProtocolQCGateway qualityControlGateway;

        private readonly IAssayPackageContent package;

        private readonly IFileStorage fileStorage;

        private readonly ILog logger;

        private readonly IProcessorDataFactory processorDataFactory;

        private readonly IAnalysisContextFactory analysisContextFactory;

        /// <summary>
        /// Every service except the UI's custom group operations and the optional launch parameters
        /// is resolved here, once, so each later call reuses the instances held in the fields.
        /// </summary>
        public AnalysisEventParametersSource(IDependencyContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException(nameof(container));
            }

            this.container = container;

            this.assayData = this.Container.Resolve<IAssayData>();
            this.saamProvider = this.Container.Resolve<ISaamProvider>();
            this.dataHub = this.Container.Resolve<AssayProtocolDataHub>();
            this.scriptFolderData = this.Container.Resolve<IScriptFolderData>();
            this.qualityControlGateway = this.Container.Resolve<IProtocolQCGateway>();
            this.package = this.Container.Resolve<IAssayPackageContent>();
            this.processorDataFactory = this.Container.Resolve<IProcessorDataFactory>();
            this.analysisContextFactory = this.Container.Resolve<IAnalysisContextFactory>();

            this.fileStorage = this.Container.Resolve<IFileStorage>();
            this.logger = this.Container.Resolve<ILog>();
        }

        private IDependencyContainer Container => this.container;

        private IAssayData AssayData => this.assayData;

        private ISaamProvider SaamProvider => this.saamProvider;

        private AssayProtocolDataHub DataHub => this.dataHub;

        private IScriptFolderData ScriptFolderData => this.scriptFolderData;

        private IProtocolQCGateway QualityControlGateway => this.qualityControlGateway;

        private IAssayPackageContent Package => this.package;

        private IFileStorage FileStorage => this.fileStorage;

        private ILog Logger => this.logger;

        private IProcessorDataFactory ProcessorDataFactory => this.processorDataFactory;

        private IAnalysisContextFactory AnalysisContextFactory => this.analysisContextFactory;

        /// <summary>
        /// Gets the event parameters for a worker script.
        /// </summary>
        /// <param name="eventType">Type of the event.</param>
        /// <returns>The parameters.</returns>
        public T GetEventParameters<T>(EventType eventType)
            where T : EventParametersBase, new()
        {
            // Run details are read once up front so whichever processor data path runs below
            // builds from the same snapshot.
            var runDetails = this.DataHub.GetRunDetails();

            // The data hub serves as sections and matrix transform operations here, and later as
            // flagging too. ContentFolder falls back to the protocol's folder when the package has
            // no results.
            var parameters = new T
            {
                ScriptUi = new EventScriptUi(
                    new NormeRex.Scripting.Events.AdviceMessageManager(this.SaamProvider),
                    this.Container.Resolve<ICustomGroupOperations>()),
                AssayProtocolFilePath = this.Package.OriginalProtocolPath,
                DataRootFolderPath = this.AssayData.DataRootFilePath,
                Sections = this.DataHub,
                ContentFolder = this.Package.Results?.ContentFolder ?? this.Package.Protocol.ContentFolder,
                LogsFilePath = this.ScriptFolderData.ScriptLogsFile,

                MatrixTransformAnalysisOperations = this.DataHub,
            };

            // Launch parameters are set only when registered; otherwise the property keeps
            // whatever default the new T gives it.
            if (this.Container.IsRegistered<AnalysisLaunchParameters>())
            {
                parameters.LaunchParameters = this.Container.Resolve<AnalysisLaunchParameters>();
            }

            {
                // Fills the members that depend on the event type: current results, processor data
                // and its dependents.
                this.GetEventParameters(parameters, eventType, runDetails);
            }

            return parameters;
        }

        private void GetEventParameters(EventParametersBase parameters, EventType eventType, AssayRunDetails runDetails)
        {
            switch (eventType)
            {
                case EventType.Loaded:
                {
                    var results = this.Package.Results;

                    // Three outcomes for Loaded: no latest results, or results that do not exist,
                    // build from configuration; existing results with an evaluation result file
                    // are rebuilt from that file; existing results without the file fall back to
                    // configuration.
                    var results1 = results?.Latest;
                    if (results1 == null || !results1.Exists)
                    {
                        this.SetProcessorData(parameters, runDetails);
                    }
                    else if (File.Exists(results1.EvaluationResultFilePath))
                    {
                        // Unlike the configuration path, this always takes the report from the
                        // hub's latest results version, even if a current version exists.
                        parameters.CurrentResultsData = this.GetCurrentResultsDataFromLatest();
                        var evaluationResults = ModelSerializer.DeserializeFile<EvaluationResults>(
                            results1.EvaluationResultFilePath);

                        // Processor data is created from the stored evaluation results rather than
                        // from the configuration XML and layout.
                        var processorData = this.ProcessorDataFactory.Create(evaluationResults, runDetails);
                        this.SetDependencies(parameters, processorData);
                    }
                    else
                    {
                        SetProcessorData(parameters, runDetails);
                    }

                    break;
                }

                case EventType.PreCalculate:
                case EventType.CalculationStarted:
                case EventType.Calculated:
                case EventType.PreRender:
                case EventType.TransformData:
                case EventType.ImportMeasurements:
                case EventType.PreExit:
                case EventType.PreSave:
                case EventType.Saved:
                case EventType.PreSaveImported:
                case EventType.SavedImported:
                case EventType.Custom:
                    this.SetProcessorData(parameters, runDetails);
                    break;

                // Any event type not listed above throws, so a new event type needs its own case
                // here before scripts can receive parameters for it.
                default:
                    throw new ArgumentOutOfRangeException(nameof(eventType));
            }
        }

        private void SetProcessorData(EventParametersBase parameters, AssayRunDetails runDetails)
        {
            parameters.CurrentResultsData = this.GetCurrentResultsData();

            // The configuration XML is deserialized anew on each call, so changes made to the hub
            // between events are picked up.
            var evaluationTransform = ModelSerializer.DeserializeString<assay>(this.DataHub.ConfigXml);
            // The active container collections from the current layout select which containers the
            // processor data covers.
            var processorData = this.ProcessorDataFactory.Create(
                evaluationTransform,
                runDetails,
                this.DataHub.Layout.ActiveContainerCollection,
                this.DataHub.Layout.ActiveFieldContainersCollection);
            this.SetDependencies(parameters, processorData);
        }

        /// <summary>
        /// The same processor data goes to the parameters and into the evaluator facade, so scripts
        /// and evaluations work on one data set.
        /// </summary>
        private void SetDependencies(EventParametersBase parameters, IProcessorData processorData)
        {
            parameters.ProcessorData = processorData;
            parameters.Flagging = this.DataHub;
            parameters.QCSettings = this.QualityControlGateway;
            parameters.EvaluatorFacade = this.GetEvaluatorFacade(processorData);
        }

        private IEvaluatorFacade GetEvaluatorFacade(IProcessorData processorData)
        {
            // A new outputs object per call keeps evaluation outputs from being shared between
            // events.
            var outputs = new AnalysisOutputs();
            var analysisContext = this.AnalysisContextFactory.Build(processorData, outputs);
            return new NormeRex.Analysis.Core.Generators.EvaluatorFacade(
                new GeneratorContext(analysisContext, null));
        }

        private CurrentResultsData GetCurrentResultsData()
        {
            // The current version is used only when it is set and exists; a null current version
            // compares as not true. For example, a current version that does not exist falls
            // through to the latest version.
            var version = this.DataHub.CurrentResultsVersion?.Exists == true
                              ? this.DataHub.CurrentResultsVersion
                              : this.DataHub.LatestResultsVersion;
            return this.GetCurrentResultsDataFromLatest(version);
        }

        private CurrentResultsData GetCurrentResultsDataFromLatest()
        {
            return this.GetCurrentResultsDataFromLatest(this.DataHub.LatestResultsVersion);
        }

        private CurrentResultsData GetCurrentResultsDataFromLatest(IAssayPackageResultsVersion version)
        {
            // With no results version at all, scripts receive null current results data rather
            // than an empty object.
            if (version == null)
            {
                return null;
            }

            // A missing or unreadable report gives null text but still yields results data
            // carrying the version.
            var reportText = this.GetReportText(version.ReportFilePath);

            return new CurrentResultsData(version.Version, reportText);
        }

        /// <summary>
        /// Returns null for an empty path, a file that storage reports as missing, or a read that
        /// throws.
        /// </summary>
        private string GetReportText(string filePath)
        {
            if (!string.IsNullOrEmpty(filePath))
            {
                if (this.FileStorage.FileExists(filePath))
                {
                    try
                    {
                        return this.FileStorage.ReadAllText(filePath);
                    }
                    catch (Exception)
                    {
                        // The exception is swallowed after logging so a bad report file does not
                        // stop parameter creation; only the path is logged, not the exception.
                        this.Logger.Error($"Unable to load report '{filePath}'");
                    }
                }
            }

            return null;
        }
    }
}
