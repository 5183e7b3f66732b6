/*
 * Turns an evaluation table's data into report elements: an optional title element, then one group
 * table whose header and rows are built column by column. BuildElements yields nothing when the
 * table has no rows. Otherwise BuildHeaderCells and BuildRowCells check the same include flags in
 * the same order (first column, description, expression, result), so header cells line up with row
 * cells only while the two methods stay in step. BuildEmptyElements yields placeholders for both
 * the title id and the table id.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Reports;
using NormeRex.Data;
using NormeRex.Data.Report;
using NormeRex.Data.ReportConverter;
using NormeRex.Data.Xml;

namespace ReportBuilders
{ 
    internal class EvaluationTableConverter : HeaderTableConverterBase<NormeRex.Data.Report.EvaluationTableData>
    {
        protected override IEnumerable<BaseReportElement> BuildElements(
            EvaluationTableData table)
        {
            // When Rows is null the conditional call gives null and the coalesce turns it into
            // true. An empty list gives !false, which is also true. Either way no title and no
            // table are produced.
            if (!table.Rows?.Any() ?? true)
            {
                yield break;
            }

            var titleElement = CreateTitleElement(table);

            // A null title is skipped, and the table is then the only element yielded.
            if (titleElement != null)
            {
                yield return titleElement;
            }

            var groupTable = new GroupTable
            {
                Id = table.Id,
                AutoFitColumns = true,
                SheetName = table.SheetName,
                Header = BuildHeader(table),
                Row = table.Rows.Select(row => BuildRow(row, table)).ToArray()
            };

            // Each nullable setting is copied only when present, and its Specified flag is set
            // alongside it, so an unset alignment or float stays unmarked on the group table.
            if (table.ElementAlignment != null)
            {
                groupTable.ElementAlignment = table.ElementAlignment.Value;
                groupTable.ElementAlignmentSpecified = true;
            }
            if (table.Float != null)
            {
                groupTable.Float = table.Float.Value;
                groupTable.FloatSpecified = true;
            }
            yield return groupTable;
        }
            
        protected override IEnumerable<EmptyReportElement> BuildEmptyElements(
            EvaluationTableData table)
        {
            yield return new EmptyReportElement(BuildTitleId(table));
            yield return new EmptyReportElement(table.Id);
        }

        private TableHeader BuildHeader(EvaluationTableData table)
        {
            // The Specified flag is the inverse of the value. With IncludeHeader true,
            // DisplayHeaderRow is true but not marked specified. With it false, the value false is
            // marked specified. So only a hidden header row is stated explicitly.
            return new TableHeader
            {
                Col = BuildHeaderCells(table).ToArray(),
                DisplayHeaderRowSpecified = !table.IncludeHeader,
                DisplayHeaderRow = table.IncludeHeader
            };
        }

        /// <summary>
        /// The result header is always yielded last, and it is the only column that is never
        /// optional.
        /// </summary>
        private IEnumerable<TableHeaderCell> BuildHeaderCells(EvaluationTableData table)
        {
            if (table.IncludeFirstColumn)
            {
                yield return CreateHeaderCell(table.FirstColumnHeader);
            }

            if (table.IncludeDescription)
            {
                yield return CreateHeaderCell(table.HeaderDescriptionResolved);
            }

            if (table.IncludeExpression)
            {
                // Unlike the other headers, this label is a fixed literal rather than a resolved
                // table value.
                yield return CreateHeaderCell("Expression");
            }

            yield return BuildResultsHeaderCell(table);
        }

        private TableHeaderCell BuildResultsHeaderCell(EvaluationTableData table)
        {
            var resultsHeader = table.HeaderResultsResolved;

            TableHeaderCell headerCell = CreateHeaderCell(resultsHeader);

            var formatting = table.MatrixConditionalFormatting;

            // Formatting is applied only when the object exists and also reports itself as
            // specified.
            if (formatting != null)
            {
                if (formatting.ConditionalFormattingSpecified)
                {
                    headerCell.ApplyConditionalFormatting(formatting);
                }
            }
            return headerCell;
        }

        private TableRow BuildRow(EvaluationTableData.Row row, EvaluationTableData table)
        {
            // A row takes its style back colour only when HighlightRow is set. With no highlight
            // or no style it falls back to StringHolder.Value.
            TableRow tableRow = new TableRow
            {
                Col = BuildRowCells(row, table).ToArray(),
                BackColour = row.HighlightRow ? row.Style?.BackColor ?? StringHolder.Value : StringHolder.Value
            };
            tableRow.AutoFit = true;
            return tableRow;
        }

        private IEnumerable<TableCell> BuildRowCells(EvaluationTableData.Row row, EvaluationTableData table)
        {
            if (table.IncludeFirstColumn)
            {
                yield return CreateFirstColumnCell(row, table);
            }

            if (table.IncludeDescription)
            {
                yield return CreateDescriptionCell(row, table);
            }
                
            if (table.IncludeExpression)
            {
                yield return CreateExpressionCell(row);
            }

            yield return CreateResultCell(row); 
        }

        /// <summary>
        /// BoldSpecified mirrors Bold, so a cell is marked bold only when the flag is true.
        /// </summary>
        private static TableCell CreateFirstColumnCell(EvaluationTableData.Row row, EvaluationTableData table)
        {
            return new TableCell
            {
                Text = new[] { row.FirstColumn },                   
                Bold = table.FirstColumnIsBold,
                BoldSpecified = table.FirstColumnIsBold
            };
        }

        private static TableCell CreateDescriptionCell(EvaluationTableData.Row row, EvaluationTableData table)
        {
            return new TableCell
            {
                Text = new[] { row.Description },
                Bold = table.DescriptionColumnIsBold,
                BoldSpecified = table.DescriptionColumnIsBold
            };
        }

        private static TableCell CreateExpressionCell(EvaluationTableData.Row row)
        {
            return new TableCell
            {
                Text = new[] { row.Expression }
            };
        }

        private TableCell CreateResultCell(EvaluationTableData.Row row)
        {
            TableCell cell = new TableCell();
            // Error rows get red text with the result wrapped in braces, so a Result of "x"
            // becomes "{x}". They get no icon, no style colours and no wrapping.
            if (row.IsError)
            {
                cell.ForeColour = "Red";
                cell.Text = new[] { '{' + row.Result + '}' };
            }
            else
            {
                cell.Text = new[] { row.Result };
                // A missing stock image yields the default value, but its Specified flag stays
                // false, so it is not treated as set.
                cell.StockImageIcon = row.ResultStockImage.GetValueOrDefault();
                cell.StockImageIconSpecified = row.ResultStockImage != null;
                cell.ForeColour = row.Style?.ForeColor ?? StringHolder.Value;
                cell.BackColour = row.Style?.BackColor ?? StringHolder.Value;
                cell.WrapText = true;
            }
            return cell;
        }
    }
}
