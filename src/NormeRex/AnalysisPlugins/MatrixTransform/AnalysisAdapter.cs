/*
 * Runs one matrix-transform analysis from assay XML and a run-details file path, then writes its
 * outputs to the given path. The inputs are wrapped in a PluginsInputStorage, and processor data
 * is built from it. The caller's extensions are copied into that data, and a calculation log is
 * started. The processor is then resolved from a dependency container created for this run, and
 * its result goes to an AnalysisResultSaver. Failures during the run are turned into a message,
 * shown through the optional notices service, logged, and reported as false.
 */
namespace NormeRex.AnalysisPlugins.MatrixTransform
{
    using System;
    using System.Collections.Generic;
    using Analysis.Core;
    using Data.Analysis;
    using PlugIns;
    using PlugIns.IO;
    using PlugIns.Saam;
    using Analysis.Context;
    using Analysis.Serialization;
    using Macro.Desktop;

    public class AnalysisAdapter
    {
        /// <summary>
        /// The converter is only constructed the first time an exception has to be turned into a
        /// message.
        /// </summary>
        private readonly Lazy<ExceptionToSaamMessageConverter> _exceptionHandler;
        private readonly IAnalysisDependencies _analysisDependencies;
        private readonly IContentSaver _contentSaver;
        private readonly IAnalysisAutomationParameters _analysisAutomationParameters;
        private readonly IProcessorDataFactory _processorDataFactory;

        public AnalysisAdapter(IAnalysisDependencies analysisDependencies, IContentSaver contentSaver, IRootMacroSource macroSource, IAnalysisAutomationParameters analysisAutomationParameters)
        {
            _analysisDependencies = analysisDependencies ?? throw new ArgumentNullException(nameof(analysisDependencies));
            _contentSaver = contentSaver ?? throw new ArgumentNullException(nameof(contentSaver));
            // Not null-checked, unlike the two dependencies above; it is handed unchanged to the
            // result saver.
            _analysisAutomationParameters = analysisAutomationParameters;
            _processorDataFactory = new ProcessorDataFactory(macroSource);
            _exceptionHandler = new Lazy<ExceptionToSaamMessageConverter>(() => new ExceptionToSaamMessageConverter());
        }

        private ExceptionToSaamMessageConverter ExceptionHandler => _exceptionHandler.Value;
        private IAnalysisDependencies AnalysisDependencies => _analysisDependencies;
        private IContentSaver ContentSaver => _contentSaver;
        private IAnalysisAutomationParameters AnalysisAutomationParameters => _analysisAutomationParameters;
        private IProcessorDataFactory ProcessorDataFactory => _processorDataFactory;

        /// <summary>
        /// Returns true once results are saved, and false when processor data could not be built or
        /// any later step threw. Building the input storage happens before the try block, so
        /// exceptions from it reach the caller.
        /// </summary>
        public bool PerformAnalysis(string assayRunDetailsFilePath, string assayXml, IReadOnlyDictionary<string, string> extensions, string filePathOutput)
        {
            var pluginsInputStorage = new PluginsInputStorage(assayXml, assayRunDetailsFilePath);
            try
            {
                return PerformAnalysis(pluginsInputStorage, extensions, filePathOutput);
            }
            catch (Exception exception)
            {
                var message = ExceptionHandler.Convert(exception);
                var saamService = AnalysisDependencies.SaamService;
                // Both the notices service and the log are optional dependencies, so each is
                // skipped when absent.
                if (saamService != null)
                    saamService.ShowSaam(message);
                var log = AnalysisDependencies.Log;
                log?.Error(exception.Message, exception);
                return false;
            }
        }

        private bool PerformAnalysis(PluginsInputStorage pluginsInputStorage, IReadOnlyDictionary<string, string> extensions, string filePathOutput)
        {
            return PerformAnalysisCore(pluginsInputStorage, extensions, filePathOutput);
        }

        private bool PerformAnalysisCore(PluginsInputStorage pluginsInputStorage, IReadOnlyDictionary<string, string> extensions, string filePathOutput)
        {
            var processorData = BuildProcessorData(pluginsInputStorage);
            // A null result ends the run with false, without showing a notice or writing a log
            // entry.
            if (processorData == null) return false;
            // Extensions are copied before processing starts, so the processor sees them through
            // the same processor data instance registered in the container.
            PopulateExtensions(extensions, processorData);
            var calculationLogger = AnalysisDependencies.CalculationLogService.Start();

            // Disposing the container at the end of the run discards every singleton it created,
            // so nothing from one analysis carries into the next.
            using (var container = new AnalysisDependencyContainer(AnalysisDependencies, processorData, calculationLogger))
            {
                var analysisProcessor = container.Resolve<MatrixTransformAnalysisProcessor>();
                var analysisResult = analysisProcessor.Process();

                var resultSaver = new AnalysisResultSaver(processorData.MatrixTransformAnalysis, ContentSaver, AnalysisDependencies.Log, AnalysisAutomationParameters);
                // All four output kinds are requested together, so one call writes the report,
                // evaluation result, calculated matrices and calculation log.
                resultSaver.Save(analysisResult, filePathOutput, SaveOutputOption.Report | SaveOutputOption.EvaluationResult | SaveOutputOption.CalculatedMatrices | SaveOutputOption.CalculationLog);
                return true;
            }
        }

        private IProcessorData BuildProcessorData(PluginsInputStorage pluginsInputStorage)
        {
            return ProcessorDataFactory.Create(pluginsInputStorage.Assay, pluginsInputStorage.AssayRunDetails, pluginsInputStorage.Containers, pluginsInputStorage.FieldContainers, false);
        }

        private void PopulateExtensions(IReadOnlyDictionary<string, string> extensions, IProcessorData processorData)
        {
            foreach (var extension in extensions)
                processorData.Extensions.Add(extension.Key, extension.Value);
        }
    }
}
