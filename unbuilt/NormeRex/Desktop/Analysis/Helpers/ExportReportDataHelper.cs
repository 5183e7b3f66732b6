/*
 * Builds the export report data that matches the analysis plug-in named in the hub's configuration
 * XML. The XML is deserialized to read the plug-in assembly and class. Exactly two assembly and
 * class pairs are recognized. The quantitative multi plug-in gets an object built from the two
 * paths alone. The matrix transform plug-in also loads its run details and evaluation results
 * files into memory. Any other plug-in returns null with errorMessage left null, while missing
 * files return null with a user-facing message. This lets a caller tell an unsupported plug-in
 * apart from a broken results setup.
 */
using System.IO;
using NormeRex.Data.Persistence;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Common.Logger;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Interfaces.Desktop;

namespace NormeRex.Desktop.Analysis.Helpers
{
    /// <summary>
    /// Static Helper class for dealing with UpdateProtocolResultsExport
    /// </summary>
    public static class ExportReportDataHelper
    {
        /// <summary>
        /// Gets an IExportReportData that represents the protocol based on available information
        /// </summary>
        /// <param name="datahub">data hub containing the protocol information</param>
        /// <param name="reportPath">report path, for the plaaus report's controls</param>
        /// <param name="outputFilePathBase">path base for generating report files</param>
        /// <param name="errorMessage">error message if null is returned, for UI level consumption</param>
        /// <returns>populated IExportReportData or null if unsuccessful</returns>
        public static IExportReportData GetExportReportData(AssayProtocolDataHub datahub, string reportPath, string outputFilePathBase, out string errorMessage)
        {
            // The out parameter must be assigned on every path, and null here means "no error" for
            // the unsupported-plugin return at the end.
            errorMessage = null;
            var assay = NormeRexObjectSerializer.DeserializeString<assay>(datahub.ConfigXml);
            // String.Equals(string) is an ordinal, case-sensitive comparison, so the names must
            // match exactly.
            if (assay.pluginAssembly.Equals("AssayPlugIns"))
            {
                if (assay.pluginClass.Equals("AssayPlugIns.QuantitativeMulti"))
                {
                    return new PLAExportReportData(reportPath, outputFilePathBase);
                }
            }
            if (assay.pluginAssembly.Equals("MatrixTransform"))
            {
                if (assay.pluginClass.Equals("NormeRex.AnalysisPlugins.MatrixTransform.MatrixTransform"))
                {
                    // The results version currently selected in the hub takes precedence, and the
                    // latest saved version in settings is the fallback.
                    var results = datahub.CurrentResultsVersion ?? datahub.Settings.Results?.Latest;
                    // A missing results version or path becomes an empty string, which File.Exists
                    // reports as false, so it is treated the same as a missing file.
                    var evaluationResultsPath = results?.EvaluationResultFilePath ?? "";
                    var assayRunDetailsPath = results?.AssayRunDetailsFilePath ?? "";
                    var evalResultsFileFound = File.Exists(evaluationResultsPath);
                    var assayRunDetailsFound = File.Exists(assayRunDetailsPath);
                    if (!assayRunDetailsFound || !evalResultsFileFound)
                    {
                        errorMessage = "Results configuration is not valid. Please see details in error log.";
                        // The log gets the exact missing path or paths, while the UI only receives
                        // the generic errorMessage above.
                        var message = !assayRunDetailsFound && !evalResultsFileFound
                            ? $"Cannot find files: \n{assayRunDetailsPath}\n{evaluationResultsPath}"
                            : !assayRunDetailsFound
                                ? $"Cannot find file: {assayRunDetailsPath}"
                                : $"Cannot find file: {evaluationResultsPath}";
                                
                        Write.Error(message);
                        return null;
                    }
                    // Both files are read completely as text, so they must exist and be readable
                    // at this point, or an IO exception escapes this method.
                    var retval = new MTAExportReportData
                    {
                        OutputFilePathBase = outputFilePathBase,
                        ReportPath = reportPath,
                        ConfigXml = datahub.ConfigXml,
                        AssayRunDetailsXml = File.ReadAllText(assayRunDetailsPath),
                        EvaluationResultsXml = File.ReadAllText(evaluationResultsPath)
                    };
                    return retval;
                }
            }
            return null;
        }
    }
}
