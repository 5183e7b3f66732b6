// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
using System;
using System.Collections.Generic;
using ClosedXML.Excel;

namespace Aspose.Cells
{
    /// <summary>
    /// Cuts the used part of a sheet into printed pages, by the paper's printable size and the
    /// print scale, column widths and row heights in pixels.
    /// </summary>
    internal static class PageLayoutCalculator
    {
        public static CellArea[] GetPages(Worksheet worksheet)
        {
            var cells = worksheet.Cells;
            int maxRow = cells.MaxRow;
            int maxColumn = cells.MaxColumn;
            foreach (var picture in worksheet.Pictures)
            {
                maxRow = Math.Max(maxRow, picture.UpperLeftRow);
                maxColumn = Math.Max(maxColumn, picture.UpperLeftColumn);
            }

            if (maxRow < 0 || maxColumn < 0)
                return new CellArea[0];

            var setup = worksheet.XL.PageSetup;
            PaperInches(setup.PaperSize, out double paperWidth, out double paperHeight);
            if (setup.PageOrientation == XLPageOrientation.Landscape)
            {
                double t = paperWidth; paperWidth = paperHeight; paperHeight = t;
            }

            double printableWidth = (paperWidth - setup.Margins.Left - setup.Margins.Right) * CellsHelper.DPI;
            double printableHeight = (paperHeight - setup.Margins.Top - setup.Margins.Bottom) * CellsHelper.DPI;

            var widths = new double[maxColumn + 1];
            double totalWidth = 0;
            for (int c = 0; c <= maxColumn; c++)
            {
                widths[c] = cells.GetColumnWidthPixel(c);
                totalWidth += widths[c];
            }

            var heights = new double[maxRow + 1];
            double totalHeight = 0;
            for (int r = 0; r <= maxRow; r++)
            {
                heights[r] = cells.GetRowHeightPixel(r);
                totalHeight += heights[r];
            }

            double scale = setup.Scale > 0 ? setup.Scale / 100.0 : 1.0;
            if (setup.PagesWide > 0 || setup.PagesTall > 0)
            {
                scale = 1.0;
                if (setup.PagesWide > 0 && totalWidth > 0)
                    scale = Math.Min(scale, setup.PagesWide * printableWidth / totalWidth);
                if (setup.PagesTall > 0 && totalHeight > 0)
                    scale = Math.Min(scale, setup.PagesTall * printableHeight / totalHeight);
                scale = Math.Max(scale, 0.1);
            }

            var columnBands = Bands(widths, printableWidth / scale);
            var rowBands = Bands(heights, printableHeight / scale);
            var pages = new List<CellArea>();
            foreach (var columns in columnBands)
            {
                foreach (var rows in rowBands)
                    pages.Add(CellArea.CreateCellArea(rows.Item1, columns.Item1, rows.Item2, columns.Item2));
            }

            return pages.ToArray();
        }

        private static List<Tuple<int, int>> Bands(double[] sizes, double pageSize)
        {
            var bands = new List<Tuple<int, int>>();
            int start = 0;
            double used = 0;
            for (int i = 0; i < sizes.Length; i++)
            {
                if (used + sizes[i] > pageSize && i > start)
                {
                    bands.Add(Tuple.Create(start, i - 1));
                    start = i;
                    used = 0;
                }

                used += sizes[i];
            }

            bands.Add(Tuple.Create(start, sizes.Length - 1));
            return bands;
        }

        internal static void PaperInches(XLPaperSize size, out double width, out double height)
        {
            switch ((int)size)
            {
                case 3: width = 11; height = 17; break;
                case 5: width = 8.5; height = 14; break;
                case 6: width = 5.5; height = 8.5; break;
                case 7: width = 7.25; height = 10.5; break;
                case 8: width = 297 / 25.4; height = 420 / 25.4; break;
                case 9: width = 210 / 25.4; height = 297 / 25.4; break;
                case 11: width = 148 / 25.4; height = 210 / 25.4; break;
                case 12: width = 250 / 25.4; height = 353 / 25.4; break;
                case 13: width = 176 / 25.4; height = 250 / 25.4; break;
                case 66: width = 420 / 25.4; height = 594 / 25.4; break;
                case 70: width = 105 / 25.4; height = 148 / 25.4; break;
                case 300: width = 594 / 25.4; height = 841 / 25.4; break;
                default: width = 8.5; height = 11; break;
            }
        }
    }
}
