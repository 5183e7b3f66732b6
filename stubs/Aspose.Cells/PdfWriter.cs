// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI and PDFsharp (PDF output).
using System;
using System.IO;
using Aspose.Words.Internal;
using ClosedXML.Excel;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace Aspose.Cells
{
    /// <summary>
    /// Saves a workbook as PDF with PDFsharp: each sheet's printed pages (as the page layout cuts
    /// them) on pages of the sheet's paper, each cell's shown value in its font, alignment and fill,
    /// and the sheet's pictures, shrunk where a page's cells are wider or taller than the paper.
    /// </summary>
    internal static class PdfWriter
    {
        public static void Write(Workbook workbook, Stream stream)
        {
            FontFiles.Install();
            using (var pdf = new PdfDocument())
            {
                foreach (var sheet in workbook.Worksheets)
                {
                    foreach (var area in PageLayoutCalculator.GetPages(sheet))
                        WritePage(pdf, sheet, area);
                }

                if (pdf.PageCount == 0)
                    pdf.AddPage();
                pdf.Save(stream, false);
            }
        }

        private static void WritePage(PdfDocument pdf, Worksheet sheet, CellArea area)
        {
            var setup = sheet.XL.PageSetup;
            PageLayoutCalculator.PaperInches(setup.PaperSize, out double paperWidth, out double paperHeight);
            if (setup.PageOrientation == XLPageOrientation.Landscape)
            {
                double t = paperWidth; paperWidth = paperHeight; paperHeight = t;
            }

            var cells = sheet.Cells;
            var left = new double[area.EndColumn - area.StartColumn + 2];
            for (int c = area.StartColumn; c <= area.EndColumn; c++)
                left[c - area.StartColumn + 1] = left[c - area.StartColumn] + Points(cells.GetColumnWidthPixel(c));
            var top = new double[area.EndRow - area.StartRow + 2];
            for (int r = area.StartRow; r <= area.EndRow; r++)
                top[r - area.StartRow + 1] = top[r - area.StartRow] + Points(cells.GetRowHeightPixel(r));

            double printableWidth = (paperWidth - setup.Margins.Left - setup.Margins.Right) * 72;
            double printableHeight = (paperHeight - setup.Margins.Top - setup.Margins.Bottom) * 72;
            double scale = Math.Min(1, Math.Min(printableWidth / Math.Max(1, left[left.Length - 1]), printableHeight / Math.Max(1, top[top.Length - 1])));

            var page = pdf.AddPage();
            page.Width = XUnit.FromPoint(paperWidth * 72);
            page.Height = XUnit.FromPoint(paperHeight * 72);
            using (var g = XGraphics.FromPdfPage(page))
            {
                g.TranslateTransform(setup.Margins.Left * 72, setup.Margins.Top * 72);
                g.ScaleTransform(scale);
                for (int r = area.StartRow; r <= area.EndRow; r++)
                {
                    for (int c = area.StartColumn; c <= area.EndColumn; c++)
                    {
                        var rect = new XRect(left[c - area.StartColumn], top[r - area.StartRow],
                            left[c - area.StartColumn + 1] - left[c - area.StartColumn], top[r - area.StartRow + 1] - top[r - area.StartRow]);
                        if (rect.Width > 0 && rect.Height > 0)
                            DrawCell(g, cells[r, c], rect);
                    }
                }

                foreach (var picture in sheet.Pictures)
                {
                    if (picture.UpperLeftRow < area.StartRow || picture.UpperLeftRow > area.EndRow ||
                        picture.UpperLeftColumn < area.StartColumn || picture.UpperLeftColumn > area.EndColumn)
                        continue;
                    var image = XImage.FromStream(new MemoryStream(picture.Data));
                    g.DrawImage(image, left[picture.UpperLeftColumn - area.StartColumn] + Points(picture.Left),
                        top[picture.UpperLeftRow - area.StartRow] + Points(picture.Top), Points(picture.Width), Points(picture.Height));
                }
            }
        }

        private static void DrawCell(XGraphics g, Cell cell, XRect rect)
        {
            var style = cell.GetStyle();
            if (style.Pattern == BackgroundType.Solid && !style.ForegroundColor.IsEmpty)
                g.DrawRectangle(new XSolidBrush(ToXColor(style.ForegroundColor)), rect);

            var text = cell.StringValue;
            if (string.IsNullOrEmpty(text))
                return;
            var font = style.Font;
            var fontStyle = font.IsBold ? (font.IsItalic ? XFontStyleEx.BoldItalic : XFontStyleEx.Bold) : (font.IsItalic ? XFontStyleEx.Italic : XFontStyleEx.Regular);
            var xfont = new XFont(string.IsNullOrEmpty(font.Name) ? "Arial" : font.Name, font.DoubleSize > 0 ? font.DoubleSize : 11, fontStyle);
            var color = font.Color.IsEmpty ? XColors.Black : ToXColor(font.Color);
            XStringFormat format;
            switch (style.HorizontalAlignment)
            {
                case TextAlignmentType.Center:
                    format = XStringFormats.Center;
                    break;
                case TextAlignmentType.Right:
                    format = XStringFormats.CenterRight;
                    break;
                default:
                    format = cell.IsNumericValue && style.HorizontalAlignment == TextAlignmentType.General ? XStringFormats.CenterRight : XStringFormats.CenterLeft;
                    break;
            }

            var padded = new XRect(rect.X + 2, rect.Y, Math.Max(1, rect.Width - 4), rect.Height);
            g.DrawString(text, xfont, new XSolidBrush(color), padded, format);
        }

        private static XColor ToXColor(System.Drawing.Color color) => XColor.FromArgb(color.A, color.R, color.G, color.B);

        private static double Points(double pixels) => pixels * 72.0 / CellsHelper.DPI;
    }
}
