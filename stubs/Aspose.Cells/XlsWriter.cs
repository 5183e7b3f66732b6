// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using ClosedXML.Excel;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace Aspose.Cells
{
    /// <summary>
    /// Writes an Excel 97-2003 file with NPOI: values, formulas, number formats, fonts, fills,
    /// borders, alignment, column widths, row heights and merged areas of every sheet.
    /// </summary>
    internal static class XlsWriter
    {
        public static void Write(Workbook workbook, Stream stream)
        {
            var target = new HSSFWorkbook();
            var styles = new Dictionary<string, ICellStyle>();
            foreach (var sheet in workbook.Worksheets)
            {
                var xl = sheet.XL;
                var output = target.CreateSheet(sheet.Name);
                output.DefaultRowHeightInPoints = (float)xl.RowHeight;
                foreach (var cell in xl.CellsUsed(XLCellsUsedOptions.All))
                {
                    int r = cell.Address.RowNumber - 1;
                    int c = cell.Address.ColumnNumber - 1;
                    var row = output.GetRow(r) ?? output.CreateRow(r);
                    var outCell = row.CreateCell(c);
                    WriteValue(cell, outCell);
                    outCell.CellStyle = GetStyle(target, styles, cell.Style);
                }

                var lastColumn = xl.LastColumnUsed(XLCellsUsedOptions.All);
                int columns = lastColumn == null ? 0 : lastColumn.ColumnNumber();
                for (int c = 1; c <= columns; c++)
                {
                    var column = xl.Column(c);
                    output.SetColumnWidth(c - 1, (int)Math.Min(255 * 256, Math.Round((column.Width + 0.71) * 256)));
                    if (column.IsHidden)
                        output.SetColumnHidden(c - 1, true);
                }

                foreach (var xlRow in xl.RowsUsed(XLCellsUsedOptions.All))
                {
                    var row = output.GetRow(xlRow.RowNumber() - 1) ?? output.CreateRow(xlRow.RowNumber() - 1);
                    if (Math.Abs(xlRow.Height - xl.RowHeight) > 0.01)
                        row.HeightInPoints = (float)xlRow.Height;
                    if (xlRow.IsHidden)
                        row.ZeroHeight = true;
                }

                foreach (var merged in xl.MergedRanges)
                {
                    var a = merged.RangeAddress;
                    output.AddMergedRegion(new CellRangeAddress(a.FirstAddress.RowNumber - 1, a.LastAddress.RowNumber - 1, a.FirstAddress.ColumnNumber - 1, a.LastAddress.ColumnNumber - 1));
                }
            }

            if (target.NumberOfSheets == 0)
                target.CreateSheet("Sheet1");
            try
            {
                // Stores the formulas' results in the file, as Excel does.
                HSSFFormulaEvaluator.EvaluateAllFormulaCells(target);
            }
            catch (Exception)
            {
                // A formula NPOI cannot evaluate keeps no stored result; Excel computes it on opening.
            }

            target.Write(stream, true);
        }

        private static void WriteValue(IXLCell cell, ICell output)
        {
            XLCellValue value;
            try
            {
                value = cell.Value;
            }
            catch (Exception)
            {
                value = cell.CachedValue;
            }

            if (cell.HasFormula)
            {
                try
                {
                    output.SetCellFormula(cell.FormulaA1);
                    return;
                }
                catch (Exception)
                {
                    // A formula NPOI cannot parse is written as its value.
                }
            }

            switch (value.Type)
            {
                case XLDataType.Number: output.SetCellValue(value.GetNumber()); break;
                case XLDataType.Text: output.SetCellValue(value.GetText()); break;
                case XLDataType.Boolean: output.SetCellValue(value.GetBoolean()); break;
                case XLDataType.DateTime: output.SetCellValue(value.GetDateTime()); break;
                case XLDataType.TimeSpan: output.SetCellValue(value.GetUnifiedNumber()); break;
                case XLDataType.Error: output.SetCellValue(value.ToString()); break;
            }
        }

        private static ICellStyle GetStyle(HSSFWorkbook target, Dictionary<string, ICellStyle> cache, IXLStyle style)
        {
            string key = string.Join("|",
                style.Font.FontName, style.Font.FontSize, style.Font.Bold, style.Font.Italic, style.Font.Underline, style.Font.Strikethrough, ColorKey(style.Font.FontColor),
                style.Fill.PatternType, ColorKey(style.Fill.BackgroundColor),
                style.Border.LeftBorder, style.Border.RightBorder, style.Border.TopBorder, style.Border.BottomBorder,
                style.Alignment.Horizontal, style.Alignment.Vertical, style.Alignment.WrapText, style.Alignment.Indent, style.Alignment.TextRotation,
                style.NumberFormat.Format, style.NumberFormat.NumberFormatId, style.Protection.Locked);
            if (cache.TryGetValue(key, out var found))
                return found;

            var palette = target.GetCustomPalette();
            var font = target.CreateFont();
            font.FontName = style.Font.FontName;
            font.FontHeightInPoints = style.Font.FontSize;
            font.IsBold = style.Font.Bold;
            font.IsItalic = style.Font.Italic;
            font.Underline = style.Font.Underline == XLFontUnderlineValues.None ? NPOI.SS.UserModel.FontUnderlineType.None : NPOI.SS.UserModel.FontUnderlineType.Single;
            font.IsStrikeout = style.Font.Strikethrough;
            var fontColor = XLMap.ToColor(style.Font.FontColor);
            if (!fontColor.IsEmpty)
                font.Color = palette.FindSimilarColor(fontColor.R, fontColor.G, fontColor.B).Indexed;

            var result = target.CreateCellStyle();
            result.SetFont(font);
            if (style.Fill.PatternType != XLFillPatternValues.None)
            {
                var fill = XLMap.ToColor(style.Fill.BackgroundColor);
                if (!fill.IsEmpty)
                {
                    result.FillForegroundColor = palette.FindSimilarColor(fill.R, fill.G, fill.B).Indexed;
                    result.FillPattern = FillPattern.SolidForeground;
                }
            }

            result.BorderLeft = ToBorder(style.Border.LeftBorder);
            result.BorderRight = ToBorder(style.Border.RightBorder);
            result.BorderTop = ToBorder(style.Border.TopBorder);
            result.BorderBottom = ToBorder(style.Border.BottomBorder);
            result.Alignment = ToHorizontal(style.Alignment.Horizontal);
            result.VerticalAlignment = ToVertical(style.Alignment.Vertical);
            result.WrapText = style.Alignment.WrapText;
            result.Indention = (short)style.Alignment.Indent;
            if (style.Alignment.TextRotation != 0 && style.Alignment.TextRotation <= 180)
                result.Rotation = (short)(style.Alignment.TextRotation > 90 ? 90 - style.Alignment.TextRotation : style.Alignment.TextRotation);
            if (!string.IsNullOrEmpty(style.NumberFormat.Format))
                result.DataFormat = target.CreateDataFormat().GetFormat(style.NumberFormat.Format);
            else if (style.NumberFormat.NumberFormatId > 0)
                result.DataFormat = (short)style.NumberFormat.NumberFormatId;
            result.IsLocked = style.Protection.Locked;
            cache[key] = result;
            return result;
        }

        private static string ColorKey(XLColor color)
        {
            var c = XLMap.ToColor(color);
            return c.IsEmpty ? string.Empty : c.ToArgb().ToString();
        }

        private static BorderStyle ToBorder(XLBorderStyleValues value)
        {
            switch (value)
            {
                case XLBorderStyleValues.None: return BorderStyle.None;
                case XLBorderStyleValues.Dotted: return BorderStyle.Dotted;
                case XLBorderStyleValues.Medium: return BorderStyle.Medium;
                case XLBorderStyleValues.MediumDashed: return BorderStyle.MediumDashed;
                case XLBorderStyleValues.Thick: return BorderStyle.Thick;
                case XLBorderStyleValues.Double: return BorderStyle.Double;
                case XLBorderStyleValues.Dashed: return BorderStyle.Dashed;
                case XLBorderStyleValues.Hair: return BorderStyle.Hair;
                default: return BorderStyle.Thin;
            }
        }

        private static HorizontalAlignment ToHorizontal(XLAlignmentHorizontalValues value)
        {
            switch (value)
            {
                case XLAlignmentHorizontalValues.Left: return HorizontalAlignment.Left;
                case XLAlignmentHorizontalValues.Center: return HorizontalAlignment.Center;
                case XLAlignmentHorizontalValues.Right: return HorizontalAlignment.Right;
                case XLAlignmentHorizontalValues.Justify: return HorizontalAlignment.Justify;
                default: return HorizontalAlignment.General;
            }
        }

        private static VerticalAlignment ToVertical(XLAlignmentVerticalValues value)
        {
            switch (value)
            {
                case XLAlignmentVerticalValues.Top: return VerticalAlignment.Top;
                case XLAlignmentVerticalValues.Center: return VerticalAlignment.Center;
                case XLAlignmentVerticalValues.Justify: return VerticalAlignment.Justify;
                default: return VerticalAlignment.Bottom;
            }
        }
    }
}
