using System;
using System.IO;
using NormeRex.Analysis.Expressions;
using NormeRex.Common;
using NormeRex.Data.Xml;
using NormeRex.Desktop.QualityControl.Model.Helpers;
using NormeRex.Desktop.Shared;

namespace App.ChartReports
{
    /// <summary>
    /// Evaluates expressions with an <see cref="Evaluator"/> created for a package or an extracted report.
    /// </summary>
    internal class MatrixEvaluationService
    {
        /// <summary>
        /// Evaluates an expression against the specified protected package.
        /// </summary>
        /// <param name="protectedFilePath">The protected file path.</param>
        /// <param name="expression">The expression to evaluate.</param>
        /// <param name="matrix">The matrix number (1 when missing or not a number).</param>
        /// <param name="numericalFormatting">If specified, the format used to render the evaluated expression.</param>
        /// <returns></returns>
        public static EvaluationResult EvaluateMatrixPackage(string protectedFilePath, string expression, string matrix,
                                                             QualityControlObservationNumericalFormatting numericalFormatting)
        {
            string unprotectedFilePath = EnhancedSecurity.ProtectedFileCopyToTemp(protectedFilePath);

            try
            {
                // Get the file name w/o the extension:
                string fileName = Path.GetFileNameWithoutExtension(protectedFilePath);

                DateTime lastWriteTime = EnhancedSecurity
                        .ImpersonateAssayDataFunction<DateTime>(File.GetLastWriteTime, protectedFilePath);

                int matrixIndex;
                // A missing, empty or non-numeric matrix falls back to 1; a numeric one, including
                // zero or a negative number, is passed on as it is.
                if (int.TryParse(matrix, out matrixIndex) == false)
                {
                    matrixIndex = 1;
                }

                string errorMessage;
                // The same temporary copy is passed here, so the evaluator must finish with it
                // before the finally block deletes it.
                Evaluator evaluator = MTAEvaluatorHelper.GetEvaluatorForPackage(unprotectedFilePath, out errorMessage, 1, matrixIndex);

                // A null evaluator with no message is not handled here; Evaluate then reports the
                // generic failure to create an evaluator.
                if (evaluator == null && string.IsNullOrEmpty(errorMessage) == false)
                {
                    return EvaluationResult.CreateFailure(fileName, lastWriteTime, errorMessage, false);
                }

                return Evaluate(expression, fileName, lastWriteTime, evaluator, numericalFormatting, false);
            }
            finally
            {
                try
                {
                    File.Delete(unprotectedFilePath);
                }
                catch (Exception)
                {
                    // Do nothing
                }
            }
        }

        /// <summary>
        /// Evaluates an expression against an unencrypted report file.
        /// </summary>
        /// <param name="reportFilePath">The path to an unencrypted report file.</param>
        /// <param name="expression">The expression to evaluate.</param>
        /// <param name="fileName">The name under which the entry is reported.</param>
        /// <param name="matrix">The matrix number (1 when missing or not a number).</param>
        /// <param name="lastWriteTime">The last write time of the protected file.</param>
        /// <param name="numericalFormatting">If specified, the format used to render the evaluated expression.</param>
        /// <param name="isCurrent">Determines whether this entry is the "current" protocol result (mostly used for UI).</param>
        /// <returns></returns>
        public static EvaluationResult EvaluateMatrixReport(string reportFilePath, string expression, string fileName, string matrix,
                                                            DateTime lastWriteTime,
                                                            QualityControlObservationNumericalFormatting numericalFormatting,
                                                            bool isCurrent = false)
        {
            int matrixIndex;
            if (int.TryParse(matrix, out matrixIndex) == false)
            {
                matrixIndex = 1;
            }

            string errorMessage;
            Evaluator evaluator = MTAEvaluatorHelper.GetEvaluatorForReport(reportFilePath, out errorMessage, 1, matrixIndex);

            if (evaluator == null && string.IsNullOrEmpty(errorMessage) == false)
            {
                return EvaluationResult.CreateFailure(fileName, lastWriteTime, errorMessage, isCurrent);
            }

            return Evaluate(expression, fileName, lastWriteTime, evaluator, numericalFormatting, isCurrent);
        }

        /// <summary>
        /// Evaluates the expression with the given evaluator.
        /// </summary>
        /// <param name="expression">The expression to evaluate.</param>
        /// <param name="fileName">The name under which the entry is reported.</param>
        /// <param name="lastWriteTime">The last write time.</param>
        /// <param name="evaluator">The evaluator (may be <c>null</c>).</param>
        /// <param name="numericalFormatting">If specified, the format used to render the evaluated expression.</param>
        /// <param name="isCurrent">Determines whether this entry is the "current" protocol result.</param>
        /// <returns></returns>
        private static EvaluationResult Evaluate(string expression, string fileName, DateTime lastWriteTime, Evaluator evaluator,
                                                 QualityControlObservationNumericalFormatting numericalFormatting,
                                                 bool isCurrent = false)
        {
            if (evaluator == null)
            {
                return EvaluationResult.CreateFailure(fileName, lastWriteTime, "Failed to create evaluator for package.", isCurrent);
            }

            try
            {
                double value;
                // The evaluator reports errors through its return value and may also throw; both
                // are logged and then lead to the same failure below.
                string evaluationError = evaluator.Evaluate(expression, out value);

                if (string.IsNullOrEmpty(evaluationError) == false)
                {
                    Logger.Write.Error(string.Format("Failed to evaluate expression: {0}. Error message: {1}", expression, evaluationError));
                }
                else
                {
                    return EvaluationResult.CreateSuccess(fileName, value, lastWriteTime, numericalFormatting, isCurrent);
                }
            }
            catch (Exception ex)
            {
                Logger.Write.Error(string.Format("Failed to evaluate expression: {0}.", expression), ex);
            }

            // The user sees the expression itself but not the evaluator's message, which goes only
            // to the log.
            return EvaluationResult.CreateFailure(fileName, lastWriteTime,
                                                  string.Format("Failed to evaluate expression: {0}", expression), isCurrent);
        }
    }
}
