/*
 * Converts a GeneralTableData into one GroupTable report element, with the header taken from
 * data.Header.Cells and one table row per entry in data.Rows. BuildElements drives the work:
 * CreateTableHeader, CreateHeaderCells and CreateHeaderCell build the header, and CreateTableRow,
 * CreateRowCells and CreateTableCell build each row. Every Select projection is turned into an
 * array, so the finished element holds fixed arrays rather than lazy sequences.
 */
using NormeRex.Analysis.Reports;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using System.Collections.Generic;
using System.Linq;

#line 1 "EmbedItems.sme.cs"

namespace ReportBuilders
{

    class GeneralTableReportBuilder : ReportConverterBase<NormeRex.Data.Report.GeneralTableData>
    {
        protected override IEnumerable<BaseReportElement> BuildElements(NormeRex.Data.Report.GeneralTableData data)
        {
            // Because this is an iterator, the table is only built when the caller enumerates the
            // result, and exactly one element is yielded.
            yield return new GroupTable
            {
                Id = data.Id,
                // Multi-page tables integration tests fail if we don't use fixed column widths.
                AutoFitColumns = true,
                SheetName = data.SheetName,
                GroupSeparatorStyle = LineStyle.Solid,
                GroupSeparatorStyleSpecified = true,
                AutoFit = AutoFitBehavior.FixedColumnWidths,
                AutoFitSpecified = true,
                Header = CreateTableHeader(data),
                Row = data.Rows.Select(CreateTableRow).ToArray()
            };
        }

        private TableHeader CreateTableHeader(NormeRex.Data.Report.GeneralTableData data)
        {
            return new TableHeader()
            {
                Col = CreateHeaderCells(data).ToArray()
            };
        }

        /// <summary>
        /// The projection is lazy and keeps source order; CreateTableHeader enumerates it once
        /// through ToArray.
        /// </summary>
        private IEnumerable<TableHeaderCell> CreateHeaderCells(NormeRex.Data.Report.GeneralTableData data)
        {
            return data.Header.Cells.Select(CreateHeaderCell);
        }

        private TableHeaderCell CreateHeaderCell(NormeRex.Data.Report.GeneralTableData.Cell cell)
        {
            return new TableHeaderCell()
            {
                Value = cell.Value
            };
        }

        /// <summary>
        /// Row cells keep the order of row.Cells, so cell positions line up with the header only if
        /// the source data matches.
        /// </summary>
        private TableRow CreateTableRow(NormeRex.Data.Report.GeneralTableData.Row row)
        {
            return new TableRow()
            {
                Col = CreateRowCells(row).ToArray()
            };
        }

        private IEnumerable<TableCell> CreateRowCells(NormeRex.Data.Report.GeneralTableData.Row row)
        {
            return row.Cells.Select(CreateTableCell);
        }

        /// <summary>
        /// Each value becomes a one-element text array; for example, a cell value of "12" gives
        /// Text = ["12"].
        /// </summary>
        private TableCell CreateTableCell(NormeRex.Data.Report.GeneralTableData.Cell cell)
        {
            return new TableCell()
            {
                // Assuming group tables don't embed cell polymorphism.  Only supporting text for now.
                Text = new[] { cell.Value }
            };
        }
    }
}
