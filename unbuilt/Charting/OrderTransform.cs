/*
 * Sorts the rows of a sample table by the first rep value in one chosen column, ascending or
 * descending as set on the report. ApplyOrder returns the input unchanged when ordering is off.
 * Otherwise it logs the start and end and builds new content from the same headers and the
 * reordered rows. Each row is reduced to a SortKey that ranks missing values first, then numbers
 * by value, then other text by ordinal comparison.
 */
namespace Charting
{
    using NormeRex.Analysis.SampleTable;
    using NormeRex.Data.Report.SampleTableData;
    using NormeRex.Data.Xml;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.CalculationLogging;
    using NormeRex.PlugIns.TransformDataCaching;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    using SampleTableHeader = NormeRex.Data.Report.SampleTableData.Header;
    using SampleTableRow = NormeRex.Data.Report.SampleTableData.Row;

    internal class OrderTransform : SampleTableGeneratorBase
    {
        /// <summary>
        /// Resolved only when ordering is enabled; otherwise it stays 0.
        /// </summary>
        private readonly int ZColumnToOrderIndex;
        public OrderTransform(IGeneratorContext context, AnalysisSessionData sessionData, SampleTableBase baseHeader, ICalculationLoggerBase parentLogger, IReadOnlyList<SampleTableColumnBase> columns)
            : base(context, sessionData, baseHeader, parentLogger, columns)
        {
            if (Report.IsOrderEnabled)
                ZColumnToOrderIndex = ToColumnIndex(baseHeader.OrderByColumn);
        }
        #region Base class members
        protected override string OperationName
        {
            get { return "Order"; }
        }
        #endregion Base class members

        public SampleTableContent ApplyOrder(SampleTableContent input)
        {
            if (!Report.IsOrderEnabled)
                return input;

            // ordering disabled
            var processLogger = Logger.Write("Data order process by column '" + GetZColumnToOrderName(input) + "' started");
            // LINQ ordering is stable, so rows with equal keys keep their input order; ToArray
            // forces the sort here.
            var rows = OrderRows(input.Rows).ToArray();
            var output = new SampleTableContent(input.Headers, rows);
            processLogger.Write("Data order process completed.");
            return output;
        }

        IEnumerable<SampleTableRow> OrderRows(IEnumerable<SampleTableRow> rows)
        {
            // The switch runs as soon as the method is called, so an unrecognized sequence value
            // throws before any row is read.
            switch (Report.OrderBySequence)
            {
                case TableOrderBy.Ascending:
                    return rows.OrderBy(ExtractTheLeftmostRepValue);
                case TableOrderBy.Descending:
                    // Descending reverses the whole SortKey ranking, so non-numeric text comes
                    // first and rows with missing values come last.
                    return rows.OrderByDescending(ExtractTheLeftmostRepValue);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        SortKey ExtractTheLeftmostRepValue(SampleTableRow row)
        {
            // A row without enough cells, a null cell, a null rep list or a null first rep yields
            // a null key; only the leftmost rep is used.
            string stringValue = row.Cells.Count <= ZColumnToOrderIndex ? null :
                row.Cells[ZColumnToOrderIndex]?.Reps?[0]?.Value;
            // Values parse with the invariant culture and any number style, so "1,000" reads as
            // 1000. Text that fails to parse gets NaN, and text that parses to NaN is also treated
            // as non-numeric by SortKey.
            bool isDouble = double.TryParse(stringValue, NumberStyles.Any, CultureInfo.InvariantCulture, out double doubleValue);
            return new SortKey(stringValue, isDouble ? doubleValue : double.NaN);
        }

        string GetZColumnToOrderName(SampleTableContent input)
        {
            SampleTableHeader columnToFilterByValue = input.Headers[ZColumnToOrderIndex];
            return NormalizeHeaderName(columnToFilterByValue);
        }

        /// <summary>
        /// Ascending ranking puts null first, then numbers by value, then other text ordinally; for
        /// example, keys "10", "abc", null, "9" sort as null, 9, 10, abc.
        /// </summary>
        struct SortKey: IComparable<SortKey>
        {
            readonly string StringValue;
            readonly double DoubleValue;
            public SortKey(string stringValue, double doubleValue)
            {
                DoubleValue = doubleValue;
                StringValue = stringValue;
            }

            public int CompareTo(SortKey other)
            {
                if (StringValue == null)
                    return (other.StringValue == null) ? 0 : -1;
                if (other.StringValue == null)
                    return 1;
                bool isDouble = !double.IsNaN(DoubleValue);
                bool otherIsDouble = !double.IsNaN(other.DoubleValue);
                if (isDouble && otherIsDouble)
                    return DoubleValue.CompareTo(other.DoubleValue);
                if (isDouble)
                    return -1;
                if (otherIsDouble)
                    return 1;
                // Both sides are non-numeric text here, compared by ordinal code points, so "B"
                // sorts before "a".
                return string.Compare(StringValue, other.StringValue, StringComparison.Ordinal);
            }
        }
    }
}
