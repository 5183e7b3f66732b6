/*
 * Builds the table data for one configured evaluation table. It finds the configuration entry
 * whose Id matches the report and copies the report's display settings. It then evaluates each
 * configured expression against its matrix and turns the outcome into a row. Successful results
 * are formatted, may be replaced by label text, and, when the evaluation has a name, are published
 * as an analysis variable through the shared transform outputs. GeneratePrivate drives the work,
 * calling LoadRowResults once per evaluation, which builds each row through GetResultsDataRow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Charting;
using NormeRex.Analysis.Core.Helpers;
using NormeRex.Analysis.Core.Generators.GeneratorBases;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.Persistence;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Expressions;

namespace NormeRex.Analysis.Core.Generators
{
    public class EvaluationTableGenerator : DataProcessingTableBase
    {
        private readonly EvaluationsTableReport Report;

        public EvaluationTableGenerator(IGeneratorContext generatorContext, EvaluationsTableReport reportEvaluationsTable)
            : base(generatorContext, reportEvaluationsTable, true)
        {
            // The base constructor has already received the report by the time this check runs, so
            // the check only guards the local field.
            if (reportEvaluationsTable == null)
                throw new ArgumentNullException("reportEvaluationsTable");

            Report = reportEvaluationsTable;
        }

        protected override IEnumerable<ITableData> GeneratePrivate(int zContainerNum)
        {
            // Stored on the base so later helpers work in the same container as this call.
            ZContainerNum = zContainerNum;

            int columnIndex = 0;

            // The lambda counts every table it inspects, so columnIndex ends as the 1-based
            // position of the match. With tables A, B, C and a report Id of C, it ends at 3. When
            // nothing matches or the list is null, evalTable is null and the count is discarded.
            EvaluationTable evalTable = GeneratorContext.GetConfig().EvaluationTables
                ?.FirstOrDefault(item =>
                {
                    columnIndex++;
                    return item.Id == Report.Id;
                });

            if (evalTable == null)
                return GenerateEmptyPrivate(zContainerNum);

            // Each Include flag defaults to true when the report leaves it unspecified, and
            // otherwise takes the report's value.
            EvaluationTableData retVal = new EvaluationTableData()
                {
                    // In this order
                    Id = GetReportItemId(zContainerNum),
                    SheetName = ReportElementMacrosHelper.ApplyMacros(Report.SheetName, zContainerNum),
                    IncludeHeader = !Report.IncludeHeaderSpecified || Report.IncludeHeader,
                    IncludeDescription = !Report.IncludeDescriptionSpecified || Report.IncludeDescription,
                    IncludeExpression = !Report.IncludeExpressionSpecified || Report.IncludeExpression,                   
                    HeaderDescription = Report.HeaderDescription,
                    HeaderResults = Report.HeaderResults,
                    Title = ReportElementMacrosHelper.ApplyMacros(Report.Title, zContainerNum)
                };

            LogConfiguration(retVal);

            int rowIndex = 0;

            foreach (EvaluationTableEvaluation evaluation in evalTable.Evaluation)
            {
                // Validation happens per evaluation inside the loop. Rows before an invalid one
                // have already been evaluated, and any variables they added stay in the transform
                // outputs when the exception is thrown.
                ThrowIfInvalid(evalTable, evaluation);

                // columnIndex becomes the table's container number for any variable created.
                // rowIndex identifies the row when an expression has to be deferred.
                EvaluationTableData.Row rowData = LoadRowResults(
                    evalTable.Id, // For error reporting
                    evaluation,
                    zContainerNum,
                    columnIndex,
                    rowIndex,
                    evalTable.ReportLabels);

                // Incremented even when the row is dropped, so rowIndex follows the position in
                // the configuration, not the count of rows kept.
                rowIndex++;

                if (rowData != null)
                    retVal.Rows.Add(rowData);
            }

            // Error rows and QC placeholder rows both carry IsError, so only rows with a real
            // evaluated result count here.
            int validRowsCount = retVal.Rows.Count(r => !r.IsError);

            // Matrix conditional formatting is attached only when at least two rows hold a valid
            // result.
            if (validRowsCount > 1)
                retVal.MatrixConditionalFormatting = evalTable.GetEvaluationTableConditionalFormatting();

            return new[] {retVal};
        }

        protected override IEnumerable<ITableData> GenerateEmptyPrivate(int zContainerNum)
        {
            // Returns one empty table carrying the same item Id a full table would have.
            yield return TableData.CreateEmpty<EvaluationTableData>(GetReportItemId(zContainerNum));
        }

        private void LogConfiguration(EvaluationTableData data)
        {
            // Each setting is written as a Detailed child entry under one summary entry.
            ICalculationLoggerBase logInformation = LogSummary("Evaluation Table Settings");
            foreach (string inf in GetConfigurationInfo(data))
            {
                ICalculationLoggerBase log = logInformation.Write(inf, CalculationLogLevel.Detailed);
            }
        }

        private IEnumerable<string> GetConfigurationInfo(EvaluationTableData data)
        {
            yield return
                $"Include Description: {data.IncludeDescription}";
            yield return
                $"Include Expression: {data.IncludeExpression}";
            yield return
                $"Include Header: {data.IncludeHeader}";
            yield return
                $"Header Description: {FormatSettingStringValue(data.HeaderDescription)}";
            yield return
                $"Header Results: {FormatSettingStringValue(data.HeaderResults)}";
        }

        /// <summary>
        /// Returns null when the matrix is not a usable input, which leaves the row out of the
        /// table. Every other path returns a row, possibly marked as an error.
        /// </summary>
        private EvaluationTableData.Row LoadRowResults(string expressionId, EvaluationTableEvaluation expression, int cellContainerNum, int expressionContainerNum, int valueIndex, Rule[] labels)
        {
            ICalculationLoggerBase info = LogDetailed("Starting '" + expression.Description + "' evaluation for matrix '" + expression.MatrixId + "'");
            if (IsEvaluationInputMatrixValid(GeneratorContext.GetMatrices(), expression.MatrixId))
            {
                // ThrowIfInvalid already rejects null or empty expressions, so this mainly catches
                // whitespace-only ones. The null labels and evaluator are harmless here because
                // the error path returns before using them.
                if (string.IsNullOrWhiteSpace(expression.Expression))
                    return GetResultsDataRow(expressionId, expression, "Evaluation expression not specified.", 0d, null, null, info);
                
                // The evaluator is scoped first to the container and then, if the matrix can be
                // resolved, to its Z index and field type.
                IContextualEvaluator evaluator = GetEvaluator().ForContainer(cellContainerNum);
                
                IMatrixFacade matFacade = GetMatrix(expression.MatrixId);
                if(matFacade != null)
                    evaluator = evaluator.ForMatrix(matFacade.ZIndex, matFacade.FieldType);

                // Expressions that depend on QC variables cannot be computed yet. The deferred
                // entry records the row index, table Id and the evaluator's container and matrix
                // indexes, and the row shows its placeholder.
                if (AnalysisOutputs.IsExpressionRequireQCVariables(expression.Expression))
                {
                    UncalculatedExpression expr = UncalculatedExpression.ForEvaluation(valueIndex, expressionId, evaluator.UContainerIndex, evaluator.UMatrixIndex);
                    GeneratorContext.GetTransformOutputs().UncalculatedExpressions.Add(expr);
                    ICalculationLoggerBase log = info.Write("Evaluation of '" + expression.Description + "' requires QC analysis and was not performed", CalculationLogLevel.Detailed);
                    return GetResultsDataRow(expression, expr.Placeholder);
                }

                double number;
                // An empty return string means success, with the value in number. Any other text
                // is the error message.
                string outputString = evaluator.TryEvaluateInCurrentCulture(expression.Expression, out number);

                if (string.IsNullOrEmpty(outputString))
                {
                    if (!string.IsNullOrEmpty(expression.Name))
                    {
                        // The variable takes the table position and a 1-based container number, so
                        // cellContainerNum 0 is stored as 1.
                        AnalysisVariable variable = AnalysisVariable.CreateEvaluationOutput(expression.Name, number, expressionContainerNum, cellContainerNum + 1);
                        GeneratorContext.GetTransformOutputs().AddVariable(variable);
                    }
                }

                return GetResultsDataRow(expressionId, expression, outputString, number, labels, evaluator, info);
            }

            ICalculationLoggerBase log2 = info.Write("Evaluation '" + expression.Description + "' could be performed only for endpoint, numeric field and Undefined matrices", CalculationLogLevel.Error);
            return null;
        }

        private EvaluationTableData.Row GetResultsDataRow(EvaluationTableEvaluation expression, string result)
        {
            return new EvaluationTableData.Row()
                {
                    Result = result,
                    Description = expression.Description,
                    Expression = expression.Expression,
                    IsError = true
                };
        }

        private EvaluationTableData.Row GetResultsDataRow(string expressionId, EvaluationTableEvaluation expression, string errorString, double result, Rule[] labels, IContextualEvaluator evaluator, ICalculationLoggerBase logInformation)
        {
            // Any blank error string counts as success, so the number is formatted. Otherwise the
            // error text itself becomes the cell's result.
            bool status = string.IsNullOrWhiteSpace(errorString);
            string newValue = status ? GetFormattedValue(expression, result) : errorString;

            if (status)
            {
                ICalculationLoggerBase log = logInformation.Write("Evaluation of '" + expression.Description + "' finished. Result = " + newValue,
                    CalculationLogLevel.Detailed);
            }
            else
            {
                // Builds an error message from the table Id, the description, the expression and
                // the error text, then logs it at Error level.
                string logMsg = ConditionValidator.GetEvaluationAndValidationErrorMessage(
                    expressionId,
                    expression.Description,
                    expression.Expression,
                    newValue);

                ICalculationLoggerBase log = logInformation.Write(logMsg, CalculationLogLevel.Error);
            }


            EvaluationTableData.Row rowResults = new EvaluationTableData.Row()
                {
                    Result = newValue,
                    Description = expression.Description,
                    Expression = expression.Expression,
                    IsError = !status
                };

            if (!status)
                return rowResults;

            // Binds the numeric result to "x" so label rules can refer to it.
            evaluator = evaluator.WithVar("x", result);

            // Each label rule is evaluated with the result bound to x. If the rules produce texts
            // such as "High" and "Warn", the cell shows "High, Warn" instead of the formatted
            // number.
            var evaluate = MatrixTransformAnalysisExtensions.ExpandEvaluationLabels(expression, result, labels, evaluator.TryEvaluateInCurrentCulture);

            if (evaluate.Result.Any())
            {
                rowResults.Result = string.Join(", ", evaluate.Result);
            }

            // Image, style and highlight are copied from the label evaluation even when no label
            // text matched.
            rowResults.ResultStockImage = evaluate.StockImage;
            rowResults.Style            = evaluate.Style;
            rowResults.HighlightRow     = evaluate.HighlightRow;

            return rowResults;
        }

        private string GetFormattedValue(EvaluationTableEvaluation expression, double value)
        {
            // Formatting uses the evaluation's own numeric format with the shared culture, the
            // same culture the evaluator uses for its current-culture evaluation.
            return DoubleFormatting.Format(
                value,
                expression.NumericalFormatting,
                CultureHolder.Culture);
        }

        private void ThrowIfInvalid(EvaluationTable evaluationTable, EvaluationTableEvaluation expression)
        {
            if (string.IsNullOrEmpty(expression.Expression)) { 
                // The second argument is passed as false. The message names the table Id and the
                // evaluation's description so the faulty entry can be found.
                throw new CommonConfigurationException(
                    $"{evaluationTable.Id} - {expression.Description} Expression is not defined. " +
                    $"Please specify a {"Evaluation"} expression or remove the condition and try again.", false);
            }
        }
    }
}
