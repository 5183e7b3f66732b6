// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
using System;
using System.Collections.Generic;
using ClosedXML.Excel;
using ClosedXML.Graphics;

namespace Aspose.Cells
{
    /// <summary>
    /// Text sizes in pixels, measured by ClosedXML's graphic engine in the cell's font.
    /// </summary>
    internal static class TextMeasure
    {
        /// <summary>Space Excel leaves on each side of the text in a cell, in pixels.</summary>
        private const double CellPadding = 3;

        private static IXLGraphicEngine Engine => DefaultGraphicEngine.Instance.Value;

        public static double Width(string text, IXLFontBase font)
        {
            if (string.IsNullOrEmpty(text))
                return 0;
            try
            {
                return Engine.GetTextWidth(text, font, CellsHelper.DPI);
            }
            catch (Exception)
            {
                return text.Length * font.FontSize * 0.55 * CellsHelper.DPI / 72.0;
            }
        }

        public static double LineHeight(IXLFontBase font)
        {
            try
            {
                return Engine.GetTextHeight(font, CellsHelper.DPI);
            }
            catch (Exception)
            {
                return font.FontSize * 1.33 * CellsHelper.DPI / 72.0;
            }
        }

        private static string[] Lines(IXLCell cell)
        {
            string text = cell.GetFormattedString();
            return text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
        }

        public static double TextWidthPixels(IXLCell cell)
        {
            double max = 0;
            var font = cell.Style.Font;
            foreach (var line in Lines(cell))
                max = Math.Max(max, Width(line, font));
            return max;
        }

        /// <summary>
        /// Height of the text: its lines times the line height of the font; with wrapping on,
        /// each line is broken at spaces so that it fits the given width.
        /// </summary>
        public static double TextHeightPixels(IXLCell cell, double widthPixels)
        {
            var font = cell.Style.Font;
            bool wrap = cell.Style.Alignment.WrapText;
            double available = Math.Max(1, widthPixels - 2 * CellPadding);
            int count = 0;
            foreach (var line in Lines(cell))
                count += wrap ? WrapCount(line, font, available) : 1;
            return Math.Max(1, count) * LineHeight(font);
        }

        private static int WrapCount(string line, IXLFontBase font, double width)
        {
            if (line.Length == 0)
                return 1;
            var words = line.Split(' ');
            int lines = 1;
            var current = new List<string>();
            foreach (var word in words)
            {
                current.Add(word);
                if (current.Count > 1 && Width(string.Join(" ", current), font) > width)
                {
                    lines++;
                    current.Clear();
                    current.Add(word);
                }
            }

            return lines;
        }
    }
}
