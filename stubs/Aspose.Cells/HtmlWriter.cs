// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Text;
using ClosedXML.Excel;

namespace Aspose.Cells
{
    /// <summary>
    /// Writes the workbook as one HTML page: a table a sheet with the shown values, merged cells,
    /// column widths, fonts, fills, alignment and borders; pictures and charts as embedded images.
    /// </summary>
    internal static class HtmlWriter
    {
        public static void Write(Workbook workbook, Stream stream, HtmlSaveOptions options)
        {
            var html = new StringBuilder();
            html.Append("<!DOCTYPE html>\r\n<html>\r\n<head>\r\n<meta charset=\"utf-8\">\r\n<style>table{border-collapse:collapse;table-layout:fixed}td{overflow:hidden;vertical-align:bottom;padding:0 3px}</style>\r\n</head>\r\n<body>\r\n");
            foreach (var sheet in workbook.Worksheets)
                WriteSheet(sheet, html, options);
            html.Append("</body>\r\n</html>\r\n");
            var bytes = new UTF8Encoding(false).GetBytes(html.ToString());
            stream.Write(bytes, 0, bytes.Length);
        }

        private static void WriteSheet(Worksheet sheet, StringBuilder html, HtmlSaveOptions options)
        {
            var cells = sheet.Cells;
            int maxRow = cells.MaxRow;
            int maxColumn = cells.MaxColumn;
            var images = new Dictionary<long, List<string>>();
            foreach (var picture in sheet.Pictures)
                AddImage(images, picture.UpperLeftRow, picture.UpperLeftColumn, $"<img src=\"data:image/png;base64,{Convert.ToBase64String(ToPng(picture.Data))}\" width=\"{picture.Width}\" height=\"{picture.Height}\">");
            foreach (var chart in sheet.Charts)
            {
                using (var image = new MemoryStream())
                {
                    chart.ToImage(image, ImageFormat.Png);
                    AddImage(images, chart.ChartObject.UpperLeftRow, chart.ChartObject.UpperLeftColumn, $"<img src=\"data:image/png;base64,{Convert.ToBase64String(image.ToArray())}\" width=\"{chart.ChartObject.Width}\" height=\"{chart.ChartObject.Height}\">");
                }
            }

            foreach (var key in images.Keys)
            {
                maxRow = Math.Max(maxRow, (int)(key >> 20));
                maxColumn = Math.Max(maxColumn, (int)(key & 0xFFFFF));
            }

            html.Append("<h2>").Append(WebUtility.HtmlEncode(sheet.Name)).Append("</h2>\r\n<table>\r\n");
            bool removeHidden = options.HiddenColDisplayType == HtmlHiddenColDisplayType.Remove;
            for (int c = 0; c <= maxColumn; c++)
            {
                bool hidden = sheet.XL.Column(c + 1).IsHidden;
                if (hidden && removeHidden)
                    continue;
                html.Append(hidden ? "<col style=\"display:none\">" : $"<col style=\"width:{cells.GetColumnWidthPixel(c)}px\">");
            }

            html.Append("\r\n");
            var covered = new HashSet<long>();
            for (int r = 0; r <= maxRow; r++)
            {
                if (sheet.XL.Row(r + 1).IsHidden)
                    continue;
                html.Append($"<tr style=\"height:{cells.GetRowHeightPixel(r)}px\">");
                for (int c = 0; c <= maxColumn; c++)
                {
                    bool hidden = sheet.XL.Column(c + 1).IsHidden;
                    if ((hidden && removeHidden) || covered.Contains(Key(r, c)))
                        continue;
                    var xl = sheet.XL.Cell(r + 1, c + 1);
                    string span = string.Empty;
                    if (xl.IsMerged())
                    {
                        var address = xl.MergedRange().RangeAddress;
                        int rows = address.LastAddress.RowNumber - address.FirstAddress.RowNumber + 1;
                        int columns = address.LastAddress.ColumnNumber - address.FirstAddress.ColumnNumber + 1;
                        for (int mr = 0; mr < rows; mr++)
                        {
                            for (int mc = 0; mc < columns; mc++)
                                covered.Add(Key(r + mr, c + mc));
                        }

                        span = (rows > 1 ? $" rowspan=\"{rows}\"" : string.Empty) + (columns > 1 ? $" colspan=\"{columns}\"" : string.Empty);
                    }

                    html.Append("<td").Append(span).Append(" style=\"").Append(CssOf(xl.Style)).Append(hidden ? "display:none;" : string.Empty).Append("\">");
                    html.Append(WebUtility.HtmlEncode(cells[r, c].StringValue).Replace("\r\n", "<br>").Replace("\n", "<br>"));
                    if (images.TryGetValue(Key(r, c), out var tags))
                        html.Append(string.Concat(tags));
                    html.Append("</td>");
                }

                html.Append("</tr>\r\n");
            }

            html.Append("</table>\r\n");
        }

        private static long Key(int row, int column) => ((long)row << 20) | (uint)column;

        private static void AddImage(Dictionary<long, List<string>> images, int row, int column, string tag)
        {
            long key = Key(row, column);
            if (!images.TryGetValue(key, out var list))
            {
                list = new List<string>();
                images[key] = list;
            }

            list.Add(tag);
        }

        private static byte[] ToPng(byte[] data)
        {
            try
            {
                using (var input = new MemoryStream(data))
                using (var image = Image.FromStream(input))
                using (var output = new MemoryStream())
                {
                    image.Save(output, ImageFormat.Png);
                    return output.ToArray();
                }
            }
            catch (Exception)
            {
                return data;
            }
        }

        private static string CssOf(IXLStyle style)
        {
            var css = new StringBuilder();
            css.Append("font-family:'").Append(style.Font.FontName).Append("';font-size:").Append(style.Font.FontSize.ToString(System.Globalization.CultureInfo.InvariantCulture)).Append("pt;");
            if (style.Font.Bold) css.Append("font-weight:bold;");
            if (style.Font.Italic) css.Append("font-style:italic;");
            if (style.Font.Underline != XLFontUnderlineValues.None) css.Append("text-decoration:underline;");
            var color = XLMap.ToColor(style.Font.FontColor);
            if (!color.IsEmpty) css.Append("color:").Append(ColorTranslator.ToHtml(Color.FromArgb(color.R, color.G, color.B))).Append(';');
            if (style.Fill.PatternType != XLFillPatternValues.None)
            {
                var fill = XLMap.ToColor(style.Fill.BackgroundColor);
                if (!fill.IsEmpty) css.Append("background-color:").Append(ColorTranslator.ToHtml(Color.FromArgb(fill.R, fill.G, fill.B))).Append(';');
            }

            switch (style.Alignment.Horizontal)
            {
                case XLAlignmentHorizontalValues.Center: css.Append("text-align:center;"); break;
                case XLAlignmentHorizontalValues.Right: css.Append("text-align:right;"); break;
                case XLAlignmentHorizontalValues.Left: css.Append("text-align:left;"); break;
            }

            switch (style.Alignment.Vertical)
            {
                case XLAlignmentVerticalValues.Top: css.Append("vertical-align:top;"); break;
                case XLAlignmentVerticalValues.Center: css.Append("vertical-align:middle;"); break;
            }

            if (!style.Alignment.WrapText) css.Append("white-space:nowrap;");
            Border(css, "left", style.Border.LeftBorder, style.Border.LeftBorderColor);
            Border(css, "right", style.Border.RightBorder, style.Border.RightBorderColor);
            Border(css, "top", style.Border.TopBorder, style.Border.TopBorderColor);
            Border(css, "bottom", style.Border.BottomBorder, style.Border.BottomBorderColor);
            return css.ToString();
        }

        private static void Border(StringBuilder css, string side, XLBorderStyleValues line, XLColor xlColor)
        {
            if (line == XLBorderStyleValues.None)
                return;
            var color = XLMap.ToColor(xlColor);
            string width = line == XLBorderStyleValues.Medium || line == XLBorderStyleValues.MediumDashed ? "2px" : line == XLBorderStyleValues.Thick ? "3px" : "1px";
            string kind = line == XLBorderStyleValues.Dotted ? "dotted" : line == XLBorderStyleValues.MediumDashed || line == XLBorderStyleValues.Dashed ? "dashed" : "solid";
            css.Append("border-").Append(side).Append(':').Append(width).Append(' ').Append(kind).Append(' ')
               .Append(color.IsEmpty ? "#000000" : ColorTranslator.ToHtml(Color.FromArgb(color.R, color.G, color.B))).Append(';');
        }
    }
}
