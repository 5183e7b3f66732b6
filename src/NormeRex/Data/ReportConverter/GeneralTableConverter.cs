/*
 * Turns general table data into a single group table with solid group separators and columns
 * fitted to their contents. Header cells take their text from the string form of each header
 * cell's value. Each data row becomes a row of single-text cells in source order. No title is
 * produced. With no rows, a table with a header and an empty row array is still returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using Unity;

namespace NormeRex.Data.ReportConverter
{
    public class GeneralTableConverter : ReportDataConverterBase<GeneralTableData>
    {
        public GeneralTableConverter(IUnityContainer container)
            : base(container)
        {
        }

        public override IEnumerable<BaseReportElement> Convert(GeneralTableData data)
        {
            var reportGroupTable = new GroupTable()
            {
                Id = data.Id,
                AutoFitColumns = true,
                SheetName = data.SheetName,
                GroupSeparatorStyle = LineStyle.Solid,
                GroupSeparatorStyleSpecified = true,
                AutoFit = AutoFitBehavior.AutoFitToContents,
                AutoFitSpecified = true,
                Header = new TableHeader()
                {
                    Col = GetTableHeader(data)
                },
                Row = data.Rows.Select(row => new TableRow()
                {
                    Col = GetTableCells(row)
                }).ToArray()
            };

            return new[] { reportGroupTable };
        }

        #region private helper methods

        private TableHeaderCell[] GetTableHeader(GeneralTableData data)
        {
            var tableCols = new List<TableHeaderCell>();
            // Header values are turned into strings here, while row cell values go into Text as
            // they are. The header and the rows are built independently, so their column counts
            // are not checked against each other.
            data.Header.Cells.ForEach(cell => tableCols.Add(new TableHeaderCell()
            {
                Value = cell.Value.ToString()
            }));
            return tableCols.ToArray();
        }

        private TableCell[] GetTableCells(GeneralTableData.Row row)
        {
            // Each cell holds exactly one text entry taken from its value, and cell order is kept.
            return row.Cells.Select(cell => new TableCell()
            {
                Text = new[] { cell.Value }
            }).ToArray();
        }

        #endregion
    }
}
