/*
 * Writes a block of report cells into an Aspose worksheet. WriteElement checks its arguments and
 * walks the element's items in order; each item is found by its target reference, given a value,
 * then styled. Values go through a fixed order of checks: forced text first, then a parsed number,
 * then a formula starting with '=', and otherwise plain text.
 */
using System;
using Aspose.Cells;
using NormeRex.Data.Xml;

namespace ReportExport
{
    internal class CellElementRenderer : ReportElementWriter
    {
        internal override void WriteElement(Worksheet worksheet, SheetLayoutState exportContext, BaseReportElement elementInfo)
        {
            ReportHelpers.RequireNotNull(worksheet, "worksheet");
            ReportHelpers.RequireNotNull(exportContext, "exportContext");
            ReportHelpers.RequireNotNull(elementInfo, "elementInfo");

            // The cast throws if the element is not a cells element. Items are written in array
            // order, so a later item with the same target replaces an earlier item's value.
            var cellsInfo = ((NormeRex.Data.Xml.Cells)elementInfo).Items;

            for (int i = 0; i < cellsInfo.Length; i++)
            {
                var cell = cellsInfo[i];
                ConvertCell(worksheet, cell);
            }
        }

        private void ConvertCell(Worksheet worksheet, CellsCell cell)
        {
            Cell aspCell;
            // Any failure to resolve the target reference, such as malformed text, is rethrown as
            // ArgumentException with the original as its inner exception.
            try
            {
                aspCell = worksheet.Cells[cell.Target];
            }
            catch (Exception e)
            {
                throw new ArgumentException("Invalid cell reference", e);
            }

            // The value is set before the style because ConvertCellStyle starts from the cell's
            // current style, so it keeps any number format set for decimal places.
            ConvertCellValue(aspCell, cell);

            ConvertCellStyle(aspCell, cell);
        }

        private void ConvertCellValue(Cell aspCell, CellsCell cell)
        {
            // The flag counts only when its Specified companion is set, which is the usual
            // XML-serializer pattern for optional values.
            if (cell.FormatAsTextSpecified && cell.FormatAsText)
            {
                ReportWorkbookHelpers.SetTextValue(aspCell, cell.Value);
                return;
            }

            // Determine if the cell is a numeric value.
            // If so ensure it's cast appropriately.
            var cellValueInfo = ReportHelpers.TryParseDouble(cell.Value);

            if (cellValueInfo.HasValueKind)
            {
                if (cellValueInfo.ValueType == LogLevel.Info || cellValueInfo.ValueType == LogLevel.Error)
                {
                    aspCell.PutValue(cellValueInfo.Value);

                    // A custom format is set only when the parsed text had decimals, so the cell
                    // shows the same number of places as the source text.
                    if (cellValueInfo.DecimalPlaces > 0)
                    {
                        var style = aspCell.GetStyle();
                        style.Custom = cellValueInfo.GetFormatString();
                        aspCell.SetStyle(style);
                    }
                }
                else
                {
                    aspCell.PutValue(cellValueInfo.OriginalText);
                }

                return;
            }

            if (cell.Value.StartsWith("="))
            {
                aspCell.Formula = cell.Value;
            }
            else
            {
                ReportWorkbookHelpers.SetTextValue(aspCell, cell.Value);
            }
        }

        private void ConvertCellStyle(Cell aspCell, CellsCell cell)
        {
            var style = aspCell.GetStyle();

            // These flags only switch formatting on, so a cell that is already bold stays bold
            // when Bold is false.
            if (cell.BoldSpecified && cell.Bold)
            {
                style.Font.IsBold = true;
            }

            if (cell.ItalicsSpecified && cell.Italics)
            {
                style.Font.IsItalic = true;
            }

            if (!string.IsNullOrEmpty(cell.Colour))
            {
                style.Font.Color = ReportHelpers.ParseColor(cell.Colour);
            }

            if (!string.IsNullOrEmpty(cell.BackColour))
            {
                style.ForegroundColor = ReportHelpers.ParseColor(cell.BackColour);
                style.Pattern = BackgroundType.Solid;
            }

            aspCell.SetStyle(style);
        }
    }
}
