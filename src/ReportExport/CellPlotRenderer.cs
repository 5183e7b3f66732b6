using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using NormeRex.Data.Xml;

namespace ReportExport
{
    /// <summary>
    /// Draws the small pictures that stand in table cells: a thumb plot (the cell's numbers as a line over their
    /// index) and a heatmap (the cell's numbers as coloured boxes, PositionWidth boxes a row). The numbers are read
    /// from the element's text (separated by spaces, commas or semicolons, invariant culture); a flagged element is
    /// struck through in red.
    /// </summary>
    internal abstract class CellPlotRenderer
    {
        private static readonly char[] Separators = { ' ', ',', ';', '\t', '\r', '\n', '|' };

        protected CellPlotRenderer(BaseReportElement table, bool renderAsBitmap)
        {
            Table = table;
            RenderAsBitmap = renderAsBitmap;
        }

        protected BaseReportElement Table { get; }

        protected bool RenderAsBitmap { get; }

        public int ThumbPlotWidth => 60;

        public int ThumbPlotHeight => 30;

        protected static double[] ReadValues(string[] text)
        {
            var values = new List<double>();
            if (text == null) return values.ToArray();
            foreach (var part in string.Join(" ", text).Split(Separators, StringSplitOptions.RemoveEmptyEntries))
            {
                if (double.TryParse(part, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) && !double.IsNaN(value))
                    values.Add(value);
            }
            return values.ToArray();
        }

        protected Bitmap Draw(int scale, Action<Graphics, int, int> paint, bool flagged)
        {
            int width = ThumbPlotWidth * scale, height = ThumbPlotHeight * scale;
            var bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            using (var g = Graphics.FromImage(bitmap))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.Clear(Color.White);
                paint(g, width, height);
                if (flagged)
                    using (var pen = new Pen(Color.Red, scale))
                        g.DrawLine(pen, 0, height, width, 0);
            }
            return bitmap;
        }

        protected static MemoryStream ToPng(Image image)
        {
            var stream = new MemoryStream();
            using (image)
                image.Save(stream, ImageFormat.Png);
            stream.Position = 0;
            return stream;
        }

        protected static void PaintLine(Graphics g, int width, int height, double[] values)
        {
            using (var frame = new Pen(Color.Gray))
                g.DrawRectangle(frame, 0, 0, width - 1, height - 1);
            if (values.Length == 0) return;
            double min = values.Min(), max = values.Max();
            double range = max - min == 0 ? 1 : max - min;
            var points = values.Select((v, i) => new PointF(
                values.Length == 1 ? width / 2f : 2 + i * (width - 4f) / (values.Length - 1),
                (float)(height - 2 - (v - min) / range * (height - 4)))).ToArray();
            using (var pen = new Pen(Color.Blue, Math.Max(1, width / 60f)))
            {
                if (points.Length > 1) g.DrawLines(pen, points);
                foreach (var p in points) g.FillEllipse(Brushes.Blue, p.X - 1.5f, p.Y - 1.5f, 3, 3);
            }
        }

        protected static void PaintBoxes(Graphics g, int width, int height, double[] values, int perRow)
        {
            if (values.Length == 0) return;
            perRow = perRow > 0 ? perRow : values.Length;
            int rows = (values.Length + perRow - 1) / perRow;
            float w = (float)width / perRow, h = (float)height / rows;
            double min = values.Min(), max = values.Max();
            double range = max - min == 0 ? 1 : max - min;
            for (int i = 0; i < values.Length; i++)
            {
                var t = (values[i] - min) / range;
                // low values blue, high values red
                var colour = Color.FromArgb((int)(255 * t), 0, (int)(255 * (1 - t)));
                using (var brush = new SolidBrush(colour))
                    g.FillRectangle(brush, i % perRow * w, i / perRow * h, w, h);
            }
        }
    }

    /// <summary>
    /// Thumb plots of the cells of one table.
    /// </summary>
    internal class ThumbPlotRenderer : CellPlotRenderer
    {
        public ThumbPlotRenderer(BaseReportElement table, bool renderAsBitmap) : base(table, renderAsBitmap)
        {
        }

        /// <summary>The thumb plot at its cell size, as a PNG.</summary>
        public MemoryStream GetSmallSizePng(ThumbPlot thumbPlot) => ToPng(Render(thumbPlot, 1));

        /// <summary>The thumb plot drawn at four times its cell size (for a picture scaled down in the cell), as a PNG.</summary>
        public MemoryStream GetLargeSizePng(ThumbPlot thumbPlot) => ToPng(Render(thumbPlot, 4));

        /// <summary>The thumb plot for a page (HTML), as a PNG: at its cell size when bitmaps are asked for, else larger.</summary>
        public MemoryStream GetThumbPlotMemoryStream(ThumbPlot thumbPlot) => ToPng(Render(thumbPlot, RenderAsBitmap ? 1 : 4));

        /// <summary>The thumb plot as an image, at its cell size when bitmaps are asked for, else larger.</summary>
        public Image GenerateThumbPlot(ThumbPlot thumbPlot) => Render(thumbPlot, RenderAsBitmap ? 1 : 4);

        private Bitmap Render(ThumbPlot thumbPlot, int scale)
        {
            if (thumbPlot == null) throw new ArgumentNullException(nameof(thumbPlot));
            var values = ReadValues(thumbPlot.Text);
            return Draw(scale, (g, w, h) => PaintLine(g, w, h, values), thumbPlot.FlaggedSpecified && thumbPlot.Flagged);
        }
    }

    /// <summary>
    /// Thumb plots of the cells of one table, as the Excel and Slides table writers name it.
    /// </summary>
    internal class TableLayout2 : ThumbPlotRenderer
    {
        public TableLayout2(BaseReportElement table, bool renderAsBitmap) : base(table, renderAsBitmap)
        {
        }
    }

    /// <summary>
    /// Heatmaps of the cells of one table.
    /// </summary>
    internal class HeatmapRenderer : CellPlotRenderer
    {
        public HeatmapRenderer(BaseReportElement table, bool renderAsBitmap) : base(table, renderAsBitmap)
        {
        }

        /// <summary>The heatmap at its cell size, as a PNG.</summary>
        public MemoryStream GetSmallSizePng(Heatmap heatmap) => ToPng(Render(heatmap, 1));

        /// <summary>The heatmap drawn at four times its cell size, as a PNG.</summary>
        public MemoryStream GetLargeSizePng(Heatmap heatmap) => ToPng(Render(heatmap, 4));

        private Bitmap Render(Heatmap heatmap, int scale)
        {
            if (heatmap == null) throw new ArgumentNullException(nameof(heatmap));
            var values = ReadValues(heatmap.Text);
            int perRow = heatmap.PositionWidthSpecified ? heatmap.PositionWidth : values.Length;
            return Draw(scale, (g, w, h) => PaintBoxes(g, w, h, values, perRow), heatmap.FlaggedSpecified && heatmap.Flagged);
        }
    }
}
