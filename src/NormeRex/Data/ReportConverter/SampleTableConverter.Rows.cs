using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;

namespace NormeRex.Data.ReportConverter
{
    public partial class SampleTableConverter
    {
        /// <summary>
        /// Applies the table-wide settings that CreateReportTable leaves out: the header row is
        /// hidden, and marked so, only when the data asks for no header.
        /// </summary>
        private void InitialiseReportTable(GroupTable table, SampleTableData data)
        {
            table.Header.DisplayHeaderRow = data.IncludeHeader;
            table.Header.DisplayHeaderRowSpecified = !data.IncludeHeader;
        }

        /// <summary>
        /// One table cell per data cell, in row order. Cells without a rep data type hold text
        /// reps; the others are built by WriteTableCell for their type.
        /// </summary>
        private TableCell[] CreateColumns(SampleTableData.Row row, SampleTableData data)
        {
            return row.Cells.Select(cell =>
            {
                var tableCell = new TableCell
                {
                    Rep = cell.Type == RepDataType.None ? WriteTableCells(cell, null) : WriteTableCell(cell),
                    BackColour = cell.CellBackgroundColor,
                    ForeColour = cell.FontColor
                };
                if (cell.HasSampleIcon)
                {
                    tableCell.ShapeIconType = cell.SampleIconType;
                    tableCell.ShapeIconTypeSpecified = true;
                    tableCell.ShapeIconFillColour = cell.SampleIconColor;
                }
                return tableCell;
            }).ToArray();
        }

        /// <summary>
        /// A text rep of the replicate with the given icon. The rule name only names the rule that
        /// produced the value; the rep keeps the replicate's own colours.
        /// </summary>
        private static TableCellRep ConvertToReportRepText(Rep rep, StockImageType? stockImage, string ruleName, bool formatAsText)
        {
            return CreateRep(rep, stockImage, null, formatAsText);
        }

        /// <summary>
        /// Sorts by the OrderByColumnIndex column when one is set. An index beyond the header
        /// columns throws SampleTableColumnIndexOutOfRangeException.
        /// </summary>
        private void SortRowsByColumn(SampleTableData data, GroupTable table)
        {
            if (!data.OrderByColumnIndex.HasValue)
            {
                return;
            }

            if (data.OrderByColumnIndex.Value < 0 || data.OrderByColumnIndex.Value >= table.Header.Col.Length)
            {
                ConvertersHelper.ThrowSampleTableOperationColumnIndexOutOfRangeException(data.Id, "Order");
            }

            SortRows(data, table, data.OrderByDescending);
        }

        /// <summary>
        /// True when any filter accepts any text of the row's cell in the filter column. An index
        /// beyond the row's cells throws SampleTableColumnIndexOutOfRangeException.
        /// </summary>
        private static bool RowSatisfiesAnyFilterCondition(SampleTableData data, TableRow row, List<Func<string, bool>> filters)
        {
            var columnIndex = data.FilterRowsByColumnIndex.Value;
            if (columnIndex < 0 || columnIndex >= row.Col.Length)
            {
                ConvertersHelper.ThrowSampleTableOperationColumnIndexOutOfRangeException(data.Id, "Filter");
            }

            var texts = GetCellTexts(row.Col[columnIndex]);
            return texts.Any(text => filters.Any(filter => filter(text)));
        }

        /// <summary>
        /// Compares the two rows' cells in the given column: as numbers when both parse as
        /// numbers in the current culture, else as text in the current culture. A missing cell or
        /// text sorts first.
        /// </summary>
        private static int CompareColumnData(TableRow m, TableRow n, int columnIndex)
        {
            var first = GetCellTexts(m.Col.ElementAtOrDefault(columnIndex)).FirstOrDefault();
            var second = GetCellTexts(n.Col.ElementAtOrDefault(columnIndex)).FirstOrDefault();

            if (double.TryParse(first, out var firstNumber) && double.TryParse(second, out var secondNumber))
            {
                return firstNumber.CompareTo(secondNumber);
            }

            return string.Compare(first, second, StringComparison.CurrentCulture);
        }

        /// <summary>
        /// The cell's own text when it has some, else the text of each of its reps.
        /// </summary>
        private static IEnumerable<string> GetCellTexts(TableCell cell)
        {
            if (cell == null)
            {
                return Enumerable.Empty<string>();
            }

            if (cell.Text != null && cell.Text.Length > 0)
            {
                return cell.Text;
            }

            return (cell.Rep ?? new TableCellRep[0]).Where(r => r.Text != null).SelectMany(r => r.Text);
        }
    }
}
