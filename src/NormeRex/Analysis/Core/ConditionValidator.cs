/*
 * Validates table conditions by evaluating their expressions and turning each outcome into a
 * report row. A condition is routed by its validation type. Matrix-level conditions, or any call
 * without a matrix index, are evaluated once. Replicate and per-sample conditions first resolve
 * which sample types apply and then hand off to the matching checker. Every path shown ends in
 * GetRow, which turns an error message, a near-zero result or failed samples into an Error, Fail
 * or Pass row, and logging is optional throughout.
 */
using NormeRex.Data;
using NormeRex.Data.Layout;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Expressions;
using System;
using System.Linq;

namespace NormeRex.Analysis.Core
{
    public partial class ConditionValidator
    {
        public ConditionValidator(IContextualEvaluator evaluator, ICalculationLoggerBase logger = null)
        {
            Evaluator = evaluator;
            // Logger may be null; every write goes through ?. so logging is then skipped.
            Logger = logger;
        }

        private IContextualEvaluator Evaluator { get; }
        private ICalculationLoggerBase Logger { get;}

        public ValidationTableData.Row CheckCondition(ITableCondition condition, EvaluationResultsExpression expr)
        {
            // The expression's container and matrix indexes are one-based and are shifted to
            // zero-based here, so a matrix index of 0 becomes -1 and selects the matrix-level path
            // below.
            return CheckCondition(condition, expr.TableId, expr.UContainerIndex - 1, expr.UMatrixIndex - 1);
        }

        public ValidationTableData.Row CheckCondition(ITableCondition condition, string tableId, int zContainerNum, int zMatrixIndex)
        {
            var eval = Evaluator.ForContainer(zContainerNum)
                .ForMatrix(zMatrixIndex, MatrixFieldType.Main);

            // A matrix index of -1 means no specific matrix, so the condition is evaluated once
            // whatever its declared type.
            if (condition.Type == ValidationType.MatrixValidation || zMatrixIndex == -1)
            {
                return CheckMatrixCondition(condition, tableId, eval);
            }

            eval = eval.ForMatrix(zMatrixIndex, MatrixFieldType.Main);

            var sampleTypes = eval.Layout.ResolveSampleTypes(condition.Types).ToList();

            // With no resolved sample types, the error text makes GetRow return an Error row
            // instead of a Pass.
            if (!sampleTypes.Any())
            {
                const string error = "Validation not evaluated for any sample types (None)";
                Logger?.Write(error, CalculationLogLevel.Detailed);
                return GetRow(condition, tableId, 0, error, "", new Rep[0]);
            }

            Logger?.Write("Sample types used in validation: " + sampleTypes.Select(eval.Layout.SampleName).ConvertToCsv(), CalculationLogLevel.Detailed);

            switch (condition.Type)
            {
                case ValidationType.ReplicateValidation:
                    return CheckReplicateCondition(condition, tableId, zContainerNum, sampleTypes, eval);
                case ValidationType.PerSampleValidation:
                    return CheckPerSampleCondition(condition, tableId, zContainerNum, zMatrixIndex, sampleTypes, eval);
                default:
                    // Only replicate and per-sample types reach this switch, since matrix
                    // validation returned earlier; any other type throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private ValidationTableData.Row CheckMatrixCondition(ITableCondition condition, string tableId, IContextualEvaluator eval)
        {
            double evalResult;
            // The call reports failure as a returned message instead of throwing; a non-blank
            // message takes precedence over evalResult in GetRow.
            var error = eval.TryEvaluateInCurrentCulture(condition.Expression, out evalResult);
            return GetRow(condition, tableId, evalResult, error, "", new Rep[0]);
        }

        public ValidationTableData.Row GetRow(ITableCondition condition, string tableId, double result,
            string errorMessage,
            string elementName = "", Rep[] failedSamples = null)
        {
            var translatedExpression = ExpressionHelper.TranslateFromInvariantToCurrent(condition.Expression);

            // This is checked first, so an error row is produced even when the result or the
            // failed samples would otherwise decide the outcome.
            if (!string.IsNullOrWhiteSpace(errorMessage))
            {
                var postedMessage = GetEvaluationAndValidationErrorMessage(tableId, condition.Description,
                    translatedExpression, errorMessage);
                Logger?.Write(postedMessage, CalculationLogLevel.Detailed);

                return new ValidationTableData.Row
                {
                    Image = StockImageType.Error,
                    Result = errorMessage,
                    Description = condition.Description,
                    Expression = string.IsNullOrWhiteSpace(translatedExpression) ? "(Not specified)" : translatedExpression,
                    FailedSamples = failedSamples
                };
            }

            // The result is read as a boolean, where anything within 0.001 of zero counts as
            // false. For example, 0.0005 fails while 1 or -1 passes. Any failed sample also forces
            // a Fail even when the result is nonzero, and a null failedSamples leaves the result
            // alone to decide.
            if (Math.Abs(result) < 0.001 || (failedSamples != null && failedSamples.Any()))
            {
                Logger?.Write($"Condition '{translatedExpression}' failed for {elementName}", CalculationLogLevel.Detailed);

                return new ValidationTableData.Row
                {
                    Image = StockImageType.Warning16,
                    Result = "Fail",
                    Description = condition.Description,
                    Expression = translatedExpression,
                    FailedSamples = failedSamples
                };
            }

            Logger?.Write($"Condition '{translatedExpression}' pass", CalculationLogLevel.Detailed);

            return new ValidationTableData.Row
            {
                Image = StockImageType.Tick16,
                Result = "Pass",
                Description = condition.Description,
                Expression = translatedExpression,
                FailedSamples = failedSamples
            };
        }

        /// <summary>
        /// Static, so the same message wording can be built without a validator instance.
        /// </summary>
        public static string GetEvaluationAndValidationErrorMessage(string tableId, string description,
            string expression, string errorMessage)
        {
            return $"Evaluation of {tableId} {description} expression '{expression}' failed: {errorMessage}";
        }
    }
}
