/*
 * Builds the data a report export needs from the open assay's configuration, and finds where the
 * export XSLT and plugin files live. Services are fetched from the dependency container on every
 * property access, not at construction. The kind of report data is chosen by the assembly and
 * class named in the deserialized configuration XML. Only two pairs are recognised; any other
 * yields null with no error message. For the matrix transform case, the latest results' two XML
 * files must exist on disk, and their contents are copied into the returned object.
 */
using System;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.Analysis.Package;
using NormeRex.Desktop.Reporting;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Interfaces.Desktop;
using NormeRex.PlugIns.Logging;
using NormeRex.Data;
using System.IO;
using NormeRex.Data.Xml;

namespace ImportWizard
{
    internal class ReportDataResolver
    {
        private readonly IDependencyContainer _container;

        public ReportDataResolver(IDependencyContainer container) 
        {
            _container = container ?? throw new ArgumentNullException(nameof(container));
        }

        private IDependencyContainer Container => _container;
        private AssayProtocolDataHub DataHub => Container.Resolve<AssayProtocolDataHub>();
        private PackageContent PackageContent => Container.Resolve<PackageContent>();
        private ILog Logger => Container.Resolve<ILog>();

        public IExportReportData GetExportReportData(string reportOutputPath, string resultsOutputFilePathBase, 
            out string errorMessage)
        {
            errorMessage = null;
            var assayData = ModelSerializer.DeserializeString<assay>(DataHub.ConfigXml);

            switch (assayData.pluginAssembly)
            {
                case "AssayPlugIns" when assayData.pluginClass == "AssayPlugIns.QuantitativeMulti":
                    return new PLAExportReportData(reportOutputPath, resultsOutputFilePathBase);

                case "MatrixTransform" when assayData.pluginClass == "NormeRex.AnalysisPlugins.MatrixTransform.MatrixTransform":
                    // The data hub's current results version wins, and the package's latest
                    // results are the fallback. A missing path becomes an empty string, which
                    // File.Exists reports as absent.
                    var latestResult = DataHub.CurrentResultsVersion ?? PackageContent.Results?.Latest;
                    var evaluationResultFilePath = latestResult?.EvaluationResultFilePath ?? string.Empty;
                    string assayRunDetailsFilePath = latestResult?.AssayRunDetailsFilePath ?? string.Empty;
                    var filesFound = File.Exists(evaluationResultFilePath);
                    var filesFound1 = File.Exists(assayRunDetailsFilePath);
                    if (!filesFound1 || !filesFound)
                    {
                        // these files are still missing
                        errorMessage = "Results configuration is not valid. Please see details in error log.";
                        // When both files are missing, both paths are listed on separate lines.
                        // When one is missing, only that file is named; for example, only the run
                        // details path appears when the evaluation file exists. The caller gets
                        // the generic message through errorMessage, along with null.
                        var text = !filesFound1 && !filesFound
                            ? "Cannot find files: \n" + assayRunDetailsFilePath + "\n" + evaluationResultFilePath
                            : "Cannot find file: " + (!filesFound1 ? assayRunDetailsFilePath : evaluationResultFilePath);
                        Logger.Error(text);
                        return null;
                    }
                    return new MTAExportReportData
                    {
                        OutputFilePathBase = resultsOutputFilePathBase,
                        ReportPath = reportOutputPath,
                        ConfigXml = DataHub.ConfigXml,
                        AssayRunDetailsXml = File.ReadAllText(assayRunDetailsFilePath),
                        EvaluationResultsXml = File.ReadAllText(evaluationResultFilePath)
                    };
            }
            return null;
        }

        public string GetXsltPath(ResultsExport config, string format)
        {
            // A null or empty custom XSLT location means the file named for the format inside the
            // protocol's unpacked folder. GetExportPluginPath below applies the same rule to
            // plugins.
            return string.IsNullOrEmpty(config.XsltOptions.XsltCustomLocation)
                ? Path.Combine(PackageContent.Protocol.UnPackedFolder, ReportingHelper.GetXsltName(format))
                : config.XsltOptions.XsltCustomLocation;
        }

        public string GetExportPluginPath(ResultsExport config, string format)
        {
            return string.IsNullOrEmpty(config.ExportPluginOptions.ExportPluginCustomLocation)
                ? Path.Combine(PackageContent.Protocol.UnPackedFolder, ReportingHelper.GetExportPluginName(format))
                : config.ExportPluginOptions.ExportPluginCustomLocation;
        }
    }
}
