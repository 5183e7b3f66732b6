/*
 * Filters the rows of a sample table by the text values in one chosen column, using rules set on
 * the report. A caller builds FilterTransform with an evaluator and a column list, then passes
 * table content to ApplyFilter. When filtering is on, the rule predicates built from the report
 * settings are tested against each row's filter-column cell, and the filter column can be marked
 * hidden. Progress and a result summary go to the calculation logger. Numeric rules evaluate an
 * expression for each value, scoped to the column's matrix when it has one.
 */
namespace Charting
{
    using NormeRex.Analysis.SampleTable;
    using NormeRex.Data.ReportConverter;
    using NormeRex.Data.Xml;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.CalculationLogging;
    using NormeRex.PlugIns.Expressions;
    using NormeRex.PlugIns.TransformDataCaching;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    using SampleTableHeader = NormeRex.Data.Report.SampleTableData.Header;
    using SampleTableRow = NormeRex.Data.Report.SampleTableData.Row;

    internal class FilterTransform : SampleTableGeneratorBase
    {
        private readonly IContextualEvaluator Evaluator;
        /// <summary>
        /// Index of the column whose cells are tested; it is resolved only when filtering is
        /// enabled, otherwise it stays 0.
        /// </summary>
        private readonly int ZColumnToFilterIndex;

        public FilterTransform(IGeneratorContext context, AnalysisSessionData sessionData, SampleTableBase baseHeader, ICalculationLoggerBase parentLogger, IContextualEvaluator evaluator, IReadOnlyList<SampleTableColumnBase> columns)
            : base(context, sessionData, baseHeader, parentLogger, columns)
        {
            // The evaluator is required even when no numeric rule is configured, so a missing one
            // fails at construction.
            if (evaluator == null)
                throw new ArgumentNullException("evaluator");

            Evaluator = evaluator;

            if (Report.IsFilterEnabled)
                ZColumnToFilterIndex = ToColumnIndex(baseHeader.FilterRowsByColumn);
        }
        #region Base class' members

        protected override string OperationName
        {
            get { return "Filter"; }
        }

        #endregion

        public SampleTableContent ApplyFilter(SampleTableContent input)
        {
            if (!Report.IsFilterEnabled)
                return input;

            // filtering disabled
            var processLogger = Logger.Write("Data filter process by column '" + GetZColumnToFilterName(input) + "' started");

            // Both sequences are materialized here, so the row predicate runs once per row and the
            // hidden flag is set before the new content is built.
            var headers = ShowFilterColumnAsHiddenIfSet(input.Headers).ToArray();
            var rows = FindFilteredRows(input.Rows).ToArray();
            var output = new SampleTableContent(headers, rows);
            processLogger.Write("Data filter process completed. " + GetRowChangeInfo(output));
            return output;
        }

        /// <summary>
        /// Summarizes the filtered output for the log: with no rows left it reuses the "No samples
        /// satisfy" text, otherwise it reports the surviving row count and notes when the filter
        /// column was hidden.
        /// </summary>
        private string GetRowChangeInfo(SampleTableContent input)
        {
            if (input.Rows.Count == 0)
                return GetSatisfiedFilterNumberTextPart();

            string output = string.Format("Number of samples satisfying the filter: {0}", input.Rows.Count);
            if (Report.FilterColumnHide)
                output += ". " + "Filter column hidden";

            return output;
        }


        public string DescribeFilter(SampleTableContent input)
        {
            return "(" + GetSatisfiedFilterNumberTextPart() + " on column " + GetZColumnToFilterName(input) + ".)";
        }

        string GetSatisfiedFilterNumberTextPart()
        {
            string[] ruleConditions = GetRuleConditions().ToArray();
            // The plural suffix follows the number of active rules: a text rule alone ends in
            // "condition", while a text rule plus a regex rule ends in "conditions".
            return "No samples satisfy the " + string.Join(", ", ruleConditions) + " condition" + (ruleConditions.Count() <= 1 ? string.Empty : "s");
        }

        private string GetZColumnToFilterName(SampleTableContent input)
        {
            // DescribeFilter calls this without checking IsFilterEnabled, in which case index 0 is
            // read.
            SampleTableHeader columnToFilterByValue = input.Headers[ZColumnToFilterIndex];
            return NormalizeHeaderName(columnToFilterByValue);
        }

        /// <summary>
        /// Yields one description per configured rule, in the same order GetRuleFilters builds its
        /// predicates; with none configured, the joined text is empty.
        /// </summary>
        IEnumerable<string> GetRuleConditions()
        {
            if (Report.IsFilterRowsSpecified)
                yield return string.Format("filter by text \"{0}\"", Report.FilterRows);
            if (Report.IsFilterRowsRegularExpressionSpecified)
                yield return string.Format("filter by regular expression \"{0}\"", Report.FilterRowsRegularExpression);
            if (Report.IsFilterRowsNumericExpressionSpecified)
                yield return string.Format("filter by numeric expression \"{0}\"", Report.FilterRowsNumericExpression);
        }

        IEnumerable<SampleTableHeader> ShowFilterColumnAsHiddenIfSet(IEnumerable<SampleTableHeader> headers)
        {
            if (!Report.FilterColumnHide)
                return headers;

            var headersArray = headers.ToArray();
            // Sets the flag on the header at the filter index, so the column stays in the output
            // and only its visibility changes.
            headersArray.ElementAt(ZColumnToFilterIndex).IsHidden = true;
            return headersArray;
        }

        IEnumerable<SampleTableRow> FindFilteredRows(IEnumerable<SampleTableRow> rows)
        {
            // Rules are built once per call and shared by all rows; Where is lazy, so the
            // predicate runs when the caller materializes the result.
            var filters = GetRuleFilters();
            return rows.Where(r => SatisfyAllRules(r, filters));
        }

        private bool SatisfyAllRules(SampleTableRow row, IReadOnlyList<RuleTextFilter> filters)
        {
            // Rows shorter than the filter column are reported through the helper before the cell
            // is indexed.
            if (row.Cells.Count <= ZColumnToFilterIndex)
                ConvertersHelper.ThrowSampleTableOperationColumnIndexOutOfRangeException(Report.Id, OperationName);

            var zValueCell = row.Cells[ZColumnToFilterIndex];
            // A row passes when every rep in the cell matches at least one rule, so rules are
            // OR-ed per rep and reps are AND-ed; FilterNegate flips the outcome through XOR. A
            // cell with no reps passes, and when no rule is configured any cell that has reps
            // fails.
            return Report.FilterNegate ^ zValueCell.Reps.All(rep => filters.Any(f => f(rep.Value)));

        }

        IReadOnlyList<RuleTextFilter> GetRuleFilters()
        {
            var result = new List<RuleTextFilter>();

            if (Report.IsFilterRowsSpecified)
                result.Add(value => string.Equals(value, Report.FilterRows));

            if (Report.IsFilterRowsRegularExpressionSpecified)
                result.Add(value => value != null && Regex.IsMatch(value, Report.FilterRowsRegularExpression));

            if (Report.IsFilterRowsNumericExpressionSpecified)
            {
                result.Add(value =>
                {
                    double numericValue;
                    // Parsing uses the current culture, and a value that is not a number fails
                    // this rule without being evaluated; for example, "n/a" returns false.
                    if (!double.TryParse(value, out numericValue))
                        return false;

                    double evalResult;
                    var evalError = CreateEvaluator(numericValue).Evaluate(Report.FilterRowsNumericExpression, out evalResult); // x variable - data value

                    // A non-empty error string from the evaluator counts as a non-match rather
                    // than stopping the filter.
                    if (!string.IsNullOrEmpty(evalError))
                        return false;

                    return evalResult != 0; // evaluation passed
                });
            }
            return result;
        }

        /// <summary>
        /// Builds a new evaluator for each value: for a matrix column it is first scoped to that
        /// matrix's ZIndex, then x is bound to the parsed number.
        /// </summary>
        IContextualEvaluator CreateEvaluator(double numericValue)
        {
            var evaluator = Evaluator;
            var sampleTableColumnMatrixData = (Columns[ZColumnToFilterIndex] as SampleTableMatrixColumn)?.MatrixData;
            if (sampleTableColumnMatrixData != null)
                evaluator = evaluator.ForMatrix(Context.GetMatrices()[sampleTableColumnMatrixData.MatrixId].ZIndex);

            evaluator = evaluator.WithVar("x", numericValue);
            return evaluator;
        }

        /// <summary>
        /// Predicate over the raw text of one rep; GetRuleFilters returns one predicate per
        /// configured rule.
        /// </summary>
        delegate bool RuleTextFilter(string text);
    }
}
