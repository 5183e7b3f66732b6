/*
 * Exposes the matrix-transform analysis as a plugin and delegates report generation to
 * AnalysisAdapter. InitializeContainer must run first: it stores the container, obtains the
 * analysis dependencies and builds the adapter, and both GetLogService and BuildXmlReport rely on
 * these. LoadRunDetails and StoreAssayXml only record inputs, which BuildXmlReport later passes to
 * the adapter together with Extensions. HTML reports and import are not supported.
 */
using System;
using System.Collections.Generic;
using Helpers;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Interfaces;
using IAnalysisPlugIn = NormeRex.PlugIns.Interfaces.IAnalysisPlugIn;

namespace NormeRex.AnalysisPlugins.MatrixTransform
{
    public class MatrixTransform : IAnalysisPlugIn, IHasCalculationLogs, IAnalysisExtensions, IRequiresContainer
    {
        private IDependencyContainer Container { get; set; }
        /// <summary>
        /// Starts empty and is handed out by reference, so entries added through Extensions before
        /// BuildXmlReport reach the adapter.
        /// </summary>
        private Dictionary<string, string> _extensions = new Dictionary<string, string>();
        public Dictionary<string, string> Extensions { get { return _extensions; } }

        private AnalysisAdapter AnalysisAdapter { get; set; }
        private IAnalysisDependencies AnalysisDependencies { get; set; }
        private string AssayRunDetailsFilePath { get; set; }
        private string AssayXml { get; set; }

        public NormeRex.PlugIns.CalculationLogging.ICalculationLogService GetLogService()
        {
            return AnalysisDependencies.CalculationLogService;
        }
        public void InitializeContainer(IDependencyContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException(nameof(container));
            }

            // Must be assigned before GetAnalysisAutomationParameters runs below, because that
            // method reads Container.
            Container = container;
            AnalysisDependencies =
                Container.ResolveOrCreate<IAnalysisDependencies>(c => new AnalysisDependencies(c));
            
            AnalysisAdapter = new AnalysisAdapter(
                AnalysisDependencies,
                Container.Resolve<NormeRex.PlugIns.IO.IContentSaver>(),
                Container.Resolve<NormeRex.Macro.Desktop.IRootMacroSource>(),
                GetAnalysisAutomationParameters());
        }

        public void LoadRunDetails(string assayRunDetailsFilePath)
        {
            // Store assay run details file path
            AssayRunDetailsFilePath = assayRunDetailsFilePath;
        }

        public void StoreAssayXml(string assayXml)
        {
            // Store assay XML
            AssayXml = assayXml;
        }

        public bool BuildXmlReport(string filePathOutput)
        {
            // The run details path and the assay XML are passed as null if their setters were
            // never called.
            return AnalysisAdapter.PerformAnalysis(
                AssayRunDetailsFilePath, 
                AssayXml, 
                Extensions,
                filePathOutput);
        }

        public bool BuildHtmlReport(string filePathOutput, string htmlHeaderAdditions)
        {
            throw new NotSupportedException();
        }

        public bool Import(string uploadedFileName, string uniqueUploadedFilePath, out string html)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reports no analysis control, whatever the id.
        /// </summary>
        public bool WasAnalysisControlProduced(int id)
        {
            return false;
        }

        private IAnalysisAutomationParameters GetAnalysisAutomationParameters()
        {
            // Launch parameters are optional. When they are absent, or when a path is null, that
            // log path becomes an empty string.
            var launchParams = Container.ResolveOrDefault<AnalysisLaunchParameters>();
            return new AutomationParameters()
            {
                CalculationLogSavePath = launchParams?.CalculationLogFilePath ?? string.Empty,
                ErrorLogSavePath = launchParams?.ErrorLogFilePath ?? string.Empty
            };
        }
    }
}
