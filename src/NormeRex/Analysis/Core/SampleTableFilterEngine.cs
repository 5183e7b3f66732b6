/*
 * Filters sample-table rows by the value in one configured column when the report enables
 * filtering, and can mark that column's header hidden. The constructor resolves the column
 * position once through the base class. Filter builds the active text, regular-expression and
 * numeric-expression tests, keeps the rows whose cell passes, and logs the outcome; when no row
 * survives, the log carries a message listing the unmet conditions. Numeric tests evaluate the
 * configured expression with the cell value bound to x, scoped to the column's matrix where it has
 * one. GetFilterError builds the same no-match text for callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NormeRex.Analysis.SampleTable;
using NormeRex.Data.Report;
using static NormeRex.Data.Report.SampleTableData;
using NormeRex.Data.ReportConverter;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Expressions;
using NormeRex.PlugIns.TransformDataCaching;

namespace NormeRex.Analysis.Core {
    internal class SampleTableFilterEngine : SampleDataProcessingBase {
        protected override string OperationName => "Filter";

        private IContextualEvaluator Evaluator { get; }
        /// <summary>
        /// Zero-based position among content columns; it stays 0 when filtering is disabled.
        /// </summary>
        private int ZColumnToFilterIndex { get; }

        public SampleTableFilterEngine(IGeneratorContext context, AnalysisSessionData analysisSessionData, SampleTableBase report, ICalculationLoggerBase logger, IContextualEvaluator evaluator, IReadOnlyList<SampleTableColumnBase> columns)
            : base(context, analysisSessionData, report, logger, columns) {
            Evaluator = evaluator ?? throw new ArgumentNullException(nameof(evaluator));
            if (Report.IsFilterEnabled) {
                ZColumnToFilterIndex = GetColumnToProcessIndex(report.FilterRowsByColumn);
            }
        }

        public SampleTableContent Filter(SampleTableContent content) {
            if (!Report.IsFilterEnabled) {
                return content;
            }

            var filterLogger = Logger.Write($"Data filter process by column '{GetFilterColumnName(content)}' started", CalculationLogLevel.Detailed);
            // Hiding changes only the header flag; rows keep the filter column's cells.
            var headers = FilterColumns(content.Headers).ToArray();
            // ToArray forces the lazy Where, so filtering runs here, before the completion log
            // line is written.
            var rows = FilterRows(content.Rows).ToArray();
            var filteredContent = new SampleTableContent(headers, rows);
            filterLogger.Write($"Data filter process completed. {GetFilteredContentLogMessage(filteredContent)}", CalculationLogLevel.Detailed);

            return filteredContent;
        }

        private string GetFilteredContentLogMessage(SampleTableContent filteredContent) {
            if (filteredContent.Rows.Count == 0) {
                return GetNotSatisfiedFilterErrorMessage();
            }

            var result = $"Number of samples satisfying the filter: {filteredContent.Rows.Count}";
            if (Report.FilterColumnHide) {
                result += ". Filter column hidden";
            }

            return result;
        }

        public string GetFilterError(SampleTableContent content) {
            return "(" + GetNotSatisfiedFilterErrorMessage() + " on column " + GetFilterColumnName(content) + ".)";
        }

        private string GetNotSatisfiedFilterErrorMessage() {
            var filterSummary = GetSummary().ToArray();
            // With text "a" and regex "b" set, this reads: No samples satisfy the filter by text
            // "a", filter by regular expression "b" conditions.
            return $"No samples satisfy the {string.Join(", ", filterSummary)} condition{(filterSummary.Length > 1 ? "s" : string.Empty)}";
        }

        private string GetFilterColumnName(SampleTableContent content) {
            var column = content.Headers[ZColumnToFilterIndex];
            return GetColumnName(column);
        }

        private IEnumerable<string> GetSummary() {
            if (Report.IsFilterRowsSpecified) {
                yield return "filter by text \"" + Report.FilterRows + "\"";
            }

            if (Report.IsFilterRowsRegularExpressionSpecified) {
                yield return "filter by regular expression \"" + Report.FilterRowsRegularExpression + "\"";
            }

            if (Report.IsFilterRowsNumericExpressionSpecified) {
                yield return "filter by numeric expression \"" + Report.FilterRowsNumericExpression + "\"";
            }
        }

        private IEnumerable<SampleTableData.Header> FilterColumns(IEnumerable<SampleTableData.Header> headers) {
            if (!Report.FilterColumnHide) {
                return headers;
            }

            // The array copies references, not Header objects, so setting IsHidden also changes
            // the header seen through the input content.
            var result = headers.ToArray();
            result.ElementAt(ZColumnToFilterIndex).IsHidden = true;
            return result;
        }

        private IEnumerable<Row> FilterRows(IEnumerable<Row> rows) {
            // The delegate list is built once per call and shared by every row.
            var filters = GetFilters();

            return rows.Where(row => CheckRowSatisfyFilter(row, filters));
        }

        private bool CheckRowSatisfyFilter(Row row, IReadOnlyList<FilterDelegate> filters) {
            // Rows too short to reach the filter column throw instead of being dropped.
            if (row.Cells.Count <= ZColumnToFilterIndex) {
                ConvertersHelper.ThrowSampleTableOperationColumnIndexOutOfRangeException(Report.Id, OperationName);
            }

            var cell = row.Cells[ZColumnToFilterIndex];
            // A row passes when every rep of the cell satisfies at least one active filter, so
            // filters are ORed and reps ANDed, and FilterNegate flips the result through XOR. With
            // no filters, Any is false, so a cell with reps fails unless negated; a cell with no
            // reps passes because All on an empty set is true.
            return Report.FilterNegate ^ cell.Reps.All(rep => filters.Any(x => x.Invoke(rep.Value)));
        }

        private IReadOnlyList<FilterDelegate> GetFilters() {
            var filters = new List<FilterDelegate>();
            if (Report.IsFilterRowsSpecified) {
                filters.Add(FilterByText);
            }

            if (Report.IsFilterRowsRegularExpressionSpecified) {
                filters.Add(FilterByRegularExpression);
            }

            if (Report.IsFilterRowsNumericExpressionSpecified) {
                filters.Add(FilterByNumericExpression);
            }

            return filters;
        }

        /// <summary>
        /// Exact, case-sensitive ordinal match against the configured text.
        /// </summary>
        private bool FilterByText(string text) {
            return text != null && text.Equals(Report.FilterRows);
        }

        private bool FilterByRegularExpression(string text) {
            // Matches anywhere in the text unless the configured pattern is anchored.
            return text != null && Regex.IsMatch(text, Report.FilterRowsRegularExpression);
        }

        private bool FilterByNumericExpression(string text) {
            // Non-numeric text fails; this parse uses the current culture, unlike the invariant
            // parse in the order engine.
            if (!double.TryParse(text, out var xVariableValue)) {
                return false;
            }

            // A non-empty string from Evaluate is treated as failure, so the value does not match.
            if (!string.IsNullOrEmpty(GetEvaluator(xVariableValue).Evaluate(Report.FilterRowsNumericExpression, out var y))) {
                return false;
            }

            // Any nonzero y counts as a match, so an expression like x - 5 passes every value
            // except 5.
            return !y.Equals(0d);
        }

        private IContextualEvaluator GetEvaluator(double xVariableValue) {
            var result = Evaluator;
            // For matrix columns the evaluator is scoped to that matrix's numeric fields before x
            // is added.
            if (Columns[ZColumnToFilterIndex] is MatrixColumn mc) {
                result = result.ForMatrix(Context.GetMatrices()[mc.MatrixId].ZIndex, MatrixFieldType.Numeric);
            }

            result = result.WithVar("x", xVariableValue, false);
            return result;
        }

        private delegate bool FilterDelegate(string text);
    }
}
