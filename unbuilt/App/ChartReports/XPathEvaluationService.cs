using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using NormeRex.AssayPackageManager;
using NormeRex.Common;
using NormeRex.Data.Xml;
using NormeRex.Desktop.QualityControl.Model.Helpers;
using NormeRex.Desktop.Shared;

namespace App.ChartReports
{
    /// <summary>
    /// Evaluates XPath expressions against the report XML inside a .assay-results package.
    /// </summary>
    internal class XPathEvaluationService
    {
        /// <summary>
        /// Evaluates the report expression against each of the specified .assay-results files.
        /// </summary>
        /// <param name="searchPattern">The .assay-results files to evaluate.</param>
        /// <param name="index">The index (not used by the evaluation).</param>
        /// <param name="matrixXPath">The expression.</param>
        /// <param name="numericalFormatting">If specified, the format used to render the evaluated expression.</param>
        /// <returns></returns>
        public static IEnumerable<EvaluationResult> EvaluateFiles(IEnumerable<string> searchPattern, 
                                                                  int index,
                                                                  string matrixXPath,
                                                                  QualityControlObservationNumericalFormatting numericalFormatting)
        {
            foreach (string assayResultsFile in searchPattern)
            {
                // The sequence is lazy: each package is copied, unpacked and evaluated only when
                // the caller enumerates to it, and enumerating twice repeats that work.
                yield return EvaluateXPathPackage(assayResultsFile, matrixXPath, numericalFormatting);
            }
        }
        
        /// <summary>
        /// Evaluates an expression against a report.xml file contained within the <paramref name="protectedAssayResultsFile"/>.
        /// </summary>
        /// <param name="protectedAssayResultsFile">The file to evaluate (can be either an unencrypted file, or an encrypted .assay-results file).</param>
        /// <param name="matrixXPath">The matrix x path. (XPath expression applied against a report file.)</param>
        /// <param name="numericalFormatting">If specified, the format used to render the evaluated expression.</param>
        /// <returns></returns>
        public static EvaluationResult EvaluateXPathPackage(string protectedAssayResultsFile, string matrixXPath,
                                                            QualityControlObservationNumericalFormatting numericalFormatting)
        {
            // The protected file is first copied to a temporary path, and all unpacking works on
            // that copy; the finally block removes the copy.
            string unprotectedFilePath = EnhancedSecurity.ProtectedFileCopyToTemp(protectedAssayResultsFile);

            try
            {
                // The package is unpacked before the file name and write time are read, so an
                // exception here escapes to the caller without a failure result.
                IAssayPackageResults package = AssayResultsCaster.CastToResults(NormeRex.AssayPackageManager.AssayPackageManager.UnPack(unprotectedFilePath));
                
                // Get the file name w/o the extension:
                string fileName = Path.GetFileNameWithoutExtension(protectedAssayResultsFile);

                // The write time is read from the protected original, not the temporary copy,
                // under the impersonation used for assay data.
                DateTime lastWriteTime = EnhancedSecurity
                        .ImpersonateAssayDataFunction<DateTime>(File.GetLastWriteTime, protectedAssayResultsFile);

                if (package == null)
                {
                    return EvaluationResult.CreateFailure(fileName, lastWriteTime,
                        "Failed to unpack file as valid .assay-results package.");
                }

                // A package without a latest entry gives an empty path, and File.Exists returns
                // false for it, so that case ends as the missing report failure.
                string reportFilePath = package.Latest?.ReportFilePath ?? string.Empty;

                if (File.Exists(reportFilePath) == false)
                {
                    return EvaluationResult.CreateFailure(fileName, lastWriteTime,
                        "Report.xml file was not found.");
                }
                
                return EvaluateXPathReport(reportFilePath, matrixXPath, fileName, lastWriteTime, numericalFormatting, false);
            }
            finally
            {
                try
                {
                    // Deleting the temporary copy is best effort; a failure here must not hide the
                    // result or the exception being returned.
                    File.Delete(unprotectedFilePath);
                }
                catch (Exception)
                {
                    // Do nothing
                }
            }
        }

        /// <summary>
        /// Evaluates an XPath expression against an unencrypted report.xml file.
        /// </summary>
        /// <param name="reportFilePath">The path to an unencrypted report.xml file.</param>
        /// <param name="matrixXPath">The matrix x path. (In reality, an XPath expression that 'selects' a single value.</param>
        /// <param name="fileName">The name under which the entry is reported.</param>
        /// <param name="lastWriteTime">The last write time of the protected file.</param>
        /// <param name="numericalFormatting">If specified, the format used to render the evaluated expression.</param>
        /// <param name="isCurrent">Determines whether this entry is the status-current instance of its protocol (mostly used for UI).</param>
        /// <returns></returns>
        public static EvaluationResult EvaluateXPathReport(string reportFilePath, string matrixXPath, string fileName,
                                                           DateTime lastWriteTime,
                                                           QualityControlObservationNumericalFormatting numericalFormatting, 
                                                           bool isCurrent = false)
        {
            try
            {
                // Load the report:
                XmlDocument report = new XmlDocument();
                // With no resolver, the report's external entities and DTDs are not fetched while
                // loading.
                report.XmlResolver = null;
                // Any read, parse or XPath error falls into the catch block below and ends as the
                // generic failure.
                report.LoadXml(File.ReadAllText(reportFilePath));

                // Get the node with the matching position:
                XmlNode targetNode = report.SelectSingleNode(matrixXPath);

                if (targetNode != null)
                {
                    double value;
                    // Parsing uses the current culture, so the decimal separator in the report
                    // must match it, and text holding surrounding markup or several numbers fails.
                    if (double.TryParse(targetNode.InnerText, out value))
                    {
                        return EvaluationResult.CreateSuccess(fileName, value, lastWriteTime, numericalFormatting, isCurrent);
                    }
                    return EvaluationResult.CreateFailure(fileName,  lastWriteTime, 
                                                          string.Format("Failed to parse value:{0}.", targetNode.InnerText), isCurrent);
                }
            }
            catch (Exception ex)
            {
                Logger.Write.Error(string.Format("Unknown error occurred during QC report generation: failed to evaluate expression:\"{0}\" for file:{1}.", 
                                     matrixXPath, fileName), ex);
            }

            // This is reached when no node matches the expression or an exception was logged; both
            // produce the same message.
            return EvaluationResult.CreateFailure(fileName, lastWriteTime, "Failed to evaluate XPath expression.", isCurrent);
        }
    }
}
