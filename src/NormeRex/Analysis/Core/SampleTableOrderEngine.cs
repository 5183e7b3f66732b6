/*
 * Sorts sample-table rows by one configured column, ascending or descending, when the report
 * enables ordering; headers pass through unchanged. The constructor resolves the column position
 * through the base class, and Order builds a RowKey for each row from the first rep of that cell.
 * RowKey puts missing values first, then numbers in numeric order, then other text in ordinal
 * order, so ascending order lists numbers before text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NormeRex.Analysis.SampleTable;
using NormeRex.Data.Report;
using static NormeRex.Data.Report.SampleTableData;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.TransformDataCaching;

namespace NormeRex.Analysis.Core {
    internal class SampleTableOrderEngine : SampleDataProcessingBase {
        private int ZColumnToOrderIndex { get; }
        protected override string OperationName => "Order";

        public SampleTableOrderEngine(IGeneratorContext context, AnalysisSessionData analysisSessionData, SampleTableBase report, ICalculationLoggerBase logger, IReadOnlyList<SampleTableColumnBase> columns)
            : base(context, analysisSessionData, report, logger, columns) {
            if (Report.IsOrderEnabled) {
                ZColumnToOrderIndex = GetColumnToProcessIndex(report.OrderByColumn);
            }
        }

        public SampleTableContent Order(SampleTableContent content) {
            if (!Report.IsOrderEnabled) {
                return content;
            }

            var orderLogger = Logger.Write($"Data order process by column '{GetOrderColumnName(content)}' started", CalculationLogLevel.Detailed);
            // LINQ OrderBy is stable, so rows with equal keys keep their input order; ToArray runs
            // the sort before the completion log line.
            var rows = OrderRows(content.Rows).ToArray();
            var filteredContent = new SampleTableContent(content.Headers, rows);
            orderLogger.Write("Data order process completed.", CalculationLogLevel.Detailed);

            return filteredContent;
        }

        private IEnumerable<Row> OrderRows(IEnumerable<Row> rows) {
            switch (Report.OrderBySequence) {
                case TableOrderBy.Ascending:
                    return rows.OrderBy(GetRowKey);
                case TableOrderBy.Descending:
                    return rows.OrderByDescending(GetRowKey);
                default:
                    // Any sequence value other than the two handled ones throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private RowKey GetRowKey(Row row) {
            // Short rows, null cells and cells without reps all give a null string, which sorts
            // before every value.
            var stringValue = row.Cells.Count > ZColumnToOrderIndex ? row.Cells[ZColumnToOrderIndex]?.Reps?.FirstOrDefault()?.Value : null;
            // Parsing uses the invariant culture with NumberStyles.Any, so "1,000" parses as 1000
            // and "1.5" as 1.5; text that does not parse is marked with NaN.
            var isDoubleValue = double.TryParse(stringValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var doubleValue);
            return new RowKey(stringValue, isDoubleValue ? doubleValue : double.NaN);
        }

        private string GetOrderColumnName(SampleTableContent content) {
            var column = content.Headers[ZColumnToOrderIndex];
            return GetColumnName(column);
        }


        private struct RowKey : IComparable<RowKey> {
            private string StringValue { get; }
            private double DoubleValue { get; }

            public RowKey(string stringValue, double doubleValue) {
                DoubleValue = doubleValue;
                StringValue = stringValue;
            }

            /// <summary>
            /// Ascending example: null, "2", "10", "abc", "b"; numbers compare by value, so 2 comes
            /// before 10, unlike a plain ordinal text comparison.
            /// </summary>
            public int CompareTo(RowKey other) {
                if (StringValue == null) {
                    if (other.StringValue != null) {
                        return -1;
                    }
                    return 0;
                }
                
                if (other.StringValue == null) {
                    return 1;
                }

                var isDoubleValue = !double.IsNaN(DoubleValue);
                var isOtherDoubleValue = !double.IsNaN(other.DoubleValue);

                if (isDoubleValue && isOtherDoubleValue) {
                    return DoubleValue.CompareTo(other.DoubleValue);
                }

                if (isDoubleValue) {
                    return -1;
                }

                if (isOtherDoubleValue) {
                    return 1;
                }

                return string.Compare(StringValue, other.StringValue, StringComparison.Ordinal);
            }
        }
    }
}
