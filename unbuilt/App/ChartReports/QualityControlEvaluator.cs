using System;
using NormeRex.AssayPackageManager;
using NormeRex.Data.Xml;
using NormeRex.Desktop.QualityControl.Model.Helpers;
using NormeRex.Desktop.Shared;

namespace App.ChartReports
{
    /// <summary>
    /// Evaluates quality control observations against source files (.sd3 results, and .assay-results packages) or
    /// against already-extracted reports, providing the applicable score for each.
    /// </summary>
    static class QualityControlEvaluator
    {
        /// <summary>
        /// Evaluates the observation against the specified protected file.
        /// </summary>
        /// <param name="protectedFilePath">The protected file path.</param>
        /// <param name="observation">The observation holding the expression, matrix and numerical formatting.</param>
        /// <returns></returns>
        public static EvaluationResult EvaluateQualityControlFile(string protectedFilePath, QualityControlObservation observation)
        {
            // This is checked first because it decides the path even when the observation does not
            // say XPath.
            bool shouldUseEvaluator = MTAEvaluatorHelper.ShouldUseEvaluator(protectedFilePath);

            // XPath is used when it is stated explicitly, or when the file does not support the
            // evaluator, whatever the expression is.
            if ((observation.IsExpressionXPathSpecified && observation.IsExpressionXPath) || !shouldUseEvaluator)
            {
                return XPathEvaluationService.EvaluateXPathPackage(protectedFilePath, observation.Expression, observation.NumericalFormatting);
            }

            return MatrixEvaluationService.EvaluateMatrixPackage(protectedFilePath, observation.Expression, observation.Matrix,
                                                                 observation.NumericalFormatting);
        }

        /// <summary>
        /// Evaluates the observation against an already-extracted report. The entry is flagged as 'current'.
        /// </summary>
        /// <param name="reportFilePath">The report file path.</param>
        /// <param name="observation">The observation holding the expression, matrix and numerical formatting.</param>
        /// <param name="fileName">The name under which the entry is reported.</param>
        /// <param name="shouldUseEvaluator">Determines whether the expression evaluator applies to the report.</param>
        /// <returns></returns>
        public static EvaluationResult EvaluateQualityControlReport(string reportFilePath, QualityControlObservation observation,
                                                                    string fileName, bool shouldUseEvaluator)
        {
            if ((observation.IsExpressionXPathSpecified && observation.IsExpressionXPath) || !shouldUseEvaluator)
            {
                // Extracted reports have no protected file to take a time from, so the current
                // time is used and the entry is marked current.
                return XPathEvaluationService.EvaluateXPathReport(reportFilePath, observation.Expression, fileName, DateTime.Now,
                                                                  observation.NumericalFormatting, true);
            }

            return MatrixEvaluationService.EvaluateMatrixReport(reportFilePath, observation.Expression, fileName, observation.Matrix,
                                                                DateTime.Now, observation.NumericalFormatting, true);
        }
    }
}
