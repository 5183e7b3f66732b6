/*
 * Builds an Evaluator from an evaluation-result XML file and an assay-run-details XML file. Both
 * files come either from the latest entry of an unpacked assay results package or from the folder
 * holding a report. Both routes meet in GetEvaluator, which deserializes the two files and hands
 * them to EvaluationResultHelper with the container and matrix indexes, which default to 1. The
 * builders return null instead of throwing, and errorMessage is filled only when the evaluation
 * result file is missing. A separate check tells whether every given results package uses the Mta
 * plug-in type.
 */
namespace NormeRex.Desktop.QualityControl.Model.Helpers
{
    using NormeRex.AssayPackageManager;
    using NormeRex.Desktop.Shared;
    using NormeRex.Analysis.Expressions;
    using NormeRex.Analysis.Expressions.Helpers;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using NormeRex.Data.Persistence;
    using NormeRex.Data.Xml;
    using NormeRex.Common;

    public static class MTAEvaluatorHelper
    {
        /// <summary>
        /// The package stays open until the finally block disposes it on every exit path. By then
        /// GetEvaluator has already deserialized both files.
        /// </summary>
        public static Evaluator GetEvaluatorForPackage(string resultsPackageFilepath, out string errorMessage, int uContainerIndex = 1, int uMatrixIndex = 1)
        {
            IAssayPackageResults assayPackageResults = null;
            errorMessage = null;

            try
            {
                assayPackageResults = AssayPackageManager.UnPack(resultsPackageFilepath);

                // A package without a latest result gives null, with errorMessage left null.
                if (assayPackageResults?.Latest == null) return null;

                return GetEvaluator(assayPackageResults.Latest.EvaluationResultFilePath, assayPackageResults.Latest.AssayRunDetailsFilePath, uContainerIndex, uMatrixIndex, out errorMessage);
            }
            catch (Exception)
            {
                // Any failure, including deserialization errors from GetEvaluator, is logged and
                // turned into null.
                Logger.Write.Error(string.Format("Failed to create evaluator for assay package: {0}", resultsPackageFilepath));
                return null;
            }
            finally
            {
                assayPackageResults?.Dispose();
            }
        }

        /// <summary>
        /// Searches the report's folder by file-name suffix.
        /// </summary>
        public static Evaluator GetEvaluatorForReport(string reportFilepath, out string errorMessage, int uContainerIndex = 1, int uMatrixIndex = 1)
        {
            var directory = Path.GetDirectoryName(reportFilepath);
            errorMessage = null;
            
            // A missing folder returns null without an error message.
            if (!Directory.Exists(directory)) return null;

            var evaluationResultFilePath = FindFile(".evaluationresult.xml", directory);
            var assayRunFilePath = FindFile(".assayRunDetails.xml", directory);

            // FindFile gives null when nothing matches and "" when enumeration fails. Either value
            // fails File.Exists in GetEvaluator, so a missing evaluation result still yields the
            // user message.
            return GetEvaluator(evaluationResultFilePath, assayRunFilePath, uContainerIndex, uMatrixIndex, out errorMessage);
        }

        private static Evaluator GetEvaluator(string evaluationResultFilePath, string assayRunFilePath, int uContainerIndex, int uMatrixIndex, out string errorMessage)
        {
            errorMessage = null;
            // Only this case sets a user-facing message. A missing assay run file below returns
            // null silently.
            if (!File.Exists(evaluationResultFilePath))
            {
                errorMessage = "QC not available for this file. Please open file and recalculate to enable QC.";
                return null;
            }

            if (!File.Exists(assayRunFilePath)) return null;

            var evaluationResult = NormeRexObjectSerializer.DeserializeFile<EvaluationResults>(evaluationResultFilePath);
            var assayRunDetails = NormeRexObjectSerializer.DeserializeFile<AssayRunDetails>(assayRunFilePath);

            return EvaluationResultHelper.GetEvaluator(evaluationResult, assayRunDetails, uContainerIndex, uMatrixIndex);
        }

        private static string FindFile(string fileExtention, string directory)
        {
            try
            {
                // When several files match, the first one enumerated is used.
                return Directory.EnumerateFiles(directory, string.Format("*{0}", fileExtention)).FirstOrDefault();
            }
            catch (Exception ex)
            {
                Logger.Write.Error(string.Format("Failed to find a file *{0} in {1}.", fileExtention, directory), ex);
            }

            return "";
        }

        /// <summary>
        /// Returns true if the assay results packages are MTA compatible.
        /// </summary>
        /// <param name="assayResultsFilePaths"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">If assayResultsFilePaths is null.</exception>
        public static bool GetIsMTACompatible(IEnumerable<string> assayResultsFilePaths)
        {
            if (assayResultsFilePaths == null) throw new ArgumentNullException("assayResultsFilePaths");

            // All stops at the first incompatible package and returns true for an empty list.
            return assayResultsFilePaths.All(assayResultsFilePath =>
            {
                string assayResultsFilePathTemp = null;

                try
                {
                    // Reads a temporary copy, which the finally block deletes even when reading
                    // throws. Exceptions still propagate to the caller.
                    assayResultsFilePathTemp = assayResultsFilePath.ProtectedFileCopyToTemp();
                    var assay = NormeRexObjectSerializer.DeserializeString<assay>(AssayPackageManager.GetAssayConfigXml(assayResultsFilePathTemp));
                    if (assay == null) return false;

                    // A missing PlugIn gives a null type, which does not equal Mta and so returns
                    // false.
                    var plugInType = assay.PlugIn?.Type;
                    return plugInType == assayPlugInType.Mta;
                }
                finally
                {
                    if (File.Exists(assayResultsFilePathTemp)) File.Delete(assayResultsFilePathTemp);
                }
            });
        }
    }
}
