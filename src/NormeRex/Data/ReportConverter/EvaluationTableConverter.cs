/*
 * Turns evaluation table data into report elements: an optional title, then one group table.
 * Convert builds the header with GetTableHeader and each row with GetTableCells. Both methods use
 * the same inclusion flags and add columns in the same order: first column, description,
 * expression, then result. If either order changed, headers would sit over the wrong cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using Unity;

namespace NormeRex.Data.ReportConverter
{
    public class EvaluationTableConverter : DataProcessingTableConverterBase<EvaluationTableData>
    {
        public EvaluationTableConverter(IUnityContainer container)
            : base(container)
        {
        }

        public override IEnumerable<BaseReportElement> Convert(EvaluationTableData data)
        {
            var reportElements = new List<BaseReportElement>();
            // With no rows nothing is emitted, not even the title.
            if (!data.Rows.Any())
            {
                return reportElements;
            }

            // The title id is the table id with "Title" appended (for example, "Eval1" gives
            // "Eval1Title"). SpecifyTitle may return null, in which case the table is emitted
            // without a title.
            var titleElement = SpecifyTitle(data.Title, data.Id + "Title", data.SheetName);
            if (titleElement != null)
            {
                reportElements.Add(titleElement);
            }

            // A row gets a background colour only when HighlightRow is set and the row has a
            // style; otherwise the colour is an empty string. The same row style also colours the
            // result cell inside GetTableCells.
            GroupTable table = new GroupTable()
            {
                Id = data.Id,
                AutoFitColumns = true,
                SheetName = data.SheetName,
                Header = GetTableHeader(data),
                Row = data.Rows.Select(row => new TableRow()
                {
                    Col = GetTableCells(row, data.IncludeExpression, 
                    	data.IncludeDescription, data.DescriptionColumnIsBold, 
                    	data.IncludeFirstColumn, data.FirstColumnIsBold),
                    BackColour = row.HighlightRow ? (row.Style != null ? row.Style.BackColor : string.Empty) : string.Empty,
                    AutoFit = true
                }).ToArray()
            };

            // Alignment and float are copied only when they hold a value, and each sets its
            // Specified flag at the same time. Unset values therefore stay unmarked on the table.
            if (data.ElementAlignment != null)
            {
                table.ElementAlignment = data.ElementAlignment.Value;
                table.ElementAlignmentSpecified = true;
            }
            if (data.Float != null)
            {
                table.Float = data.Float.Value;
                table.FloatSpecified = true;
            }

            reportElements.Add(table);

            return reportElements;
        }

        /// <summary>
        /// Optional columns are added in the same order as GetTableCells adds them, and the results
        /// header is always added last.
        /// </summary>
        private TableHeader GetTableHeader(EvaluationTableData data)
        {
            var headerRow = new List<TableHeaderCell>();

            if (data.IncludeFirstColumn)
            {
                headerRow.Add(CreateTableHeaderCol(data.FirstColumnHeader));
            }

            if (data.IncludeDescription)
            {
                headerRow.Add(CreateTableHeaderCol(data.HeaderDescriptionResolved));
            }

            if (data.IncludeExpression)
            {
                headerRow.Add(CreateTableHeaderCol("Expression"));
            }

            headerRow.Add(CreateTableHeaderCol(data.HeaderResultsResolved));
            // Conditional formatting goes onto the last header cell, which at this point is always
            // the results column.
            if (data.MatrixConditionalFormatting != null)
            {
                if (data.MatrixConditionalFormatting.ConditionalFormattingSpecified)
                {
                    ConvertersHelper.ApplyConditionalFormatting(headerRow.Last(), data.MatrixConditionalFormatting);
                }
            }
            // DisplayHeaderRowSpecified is the negation of IncludeHeader, so the flag is marked
            // only when the header is hidden, with DisplayHeaderRow false. When the header is
            // shown, DisplayHeaderRow is true but left unspecified.
            return new TableHeader()
            {
                Col = headerRow.ToArray(),
                DisplayHeaderRowSpecified = !data.IncludeHeader,
                DisplayHeaderRow = data.IncludeHeader
            };
        }

        private TableCell[] GetTableCells(EvaluationTableData.Row row, 
        	bool includeExpression, bool includeDescription, bool descriptionColumnBold, 
        	bool includeFirstColumn, bool firstColumnBold)
        {
            var retVal = new List<TableCell>();

            // Bold and BoldSpecified take the same flag, so a non-bold column leaves bold
            // unspecified rather than set to false.
            if (includeFirstColumn)
            {
                retVal.Add(new TableCell()
                {
                    Text = new[] { row.FirstColumn },
                    Bold = firstColumnBold,
                    BoldSpecified = firstColumnBold
                });
            }

            if (includeDescription)
            {
                retVal.Add(new TableCell()
                {
                    Text = new[] { row.Description },
                    Bold = descriptionColumnBold,
                    BoldSpecified = descriptionColumnBold
                });
            }

            if (includeExpression)
            {
                retVal.Add(new TableCell()
                {
                    Text = new string[] { row.Expression }
                });
            }

            // The result cell is always appended after any optional columns, matching the header
            // order.
            var resultCol = new TableCell();
            // An error result is coloured red and wrapped in braces (for example, "Div0" becomes
            // "{Div0}"). It gets no icon, no style background and no wrapping.
            if (row.IsError)
            {
                resultCol.ForeColour = "Red";
                resultCol.Text = new string[] { "{" + row.Result + "}" };
            }
            else
            {
                resultCol.Text = new[] { row.Result };
                // With no stock image, the icon holds the enum default and is marked unspecified.
                resultCol.StockImageIcon = row.ResultStockImage ?? default;
                resultCol.StockImageIconSpecified = row.ResultStockImage != null;
                resultCol.ForeColour = row.Style != null ? row.Style.ForeColor : string.Empty;
                resultCol.BackColour = row.Style != null ? row.Style.BackColor : string.Empty;
                resultCol.WrapText = true;
            }
            retVal.Add(resultCol);
            return retVal.ToArray();
        }
    }
}
