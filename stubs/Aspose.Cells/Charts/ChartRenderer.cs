// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace Aspose.Cells.Charts
{
    /// <summary>
    /// Draws a chart with System.Drawing: frame, title, plot area with axes (linear or log),
    /// tick labels, gridlines, the series as points and lines (or columns), and a legend.
    /// The image is always written as PNG.
    /// </summary>
    internal static class ChartRenderer
    {
        private static readonly Color[] Palette =
        {
            Color.FromArgb(68, 114, 196), Color.FromArgb(237, 125, 49), Color.FromArgb(165, 165, 165),
            Color.FromArgb(255, 192, 0), Color.FromArgb(91, 155, 213), Color.FromArgb(112, 173, 71),
        };

        public static void Render(Chart chart, Stream stream, ImageFormat format)
        {
            int width = Math.Max(chart.ChartObject.Width, 50);
            int height = Math.Max(chart.ChartObject.Height, 50);
            using (var bitmap = new Bitmap(width, height))
            using (var g = Graphics.FromImage(bitmap))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.Clear(Fill(chart.ChartArea.Area.ForegroundColor, Color.White));
                if (chart.ChartArea.Border.IsVisible)
                    g.DrawRectangle(Pens.Gray, 0, 0, width - 1, height - 1);

                var series = chart.NSeries.ToList();
                var data = series.Select(s => Tuple.Create(s.GetXValues(), s.GetYValues())).ToList();
                float top = 8;
                if (chart.Title.IsVisible && !string.IsNullOrEmpty(chart.Title.Text))
                {
                    using (var font = ToFont(chart.Title.Font, 14, true))
                    {
                        var size = g.MeasureString(chart.Title.Text, font);
                        g.DrawString(chart.Title.Text, font, Brushes.Black, (width - size.Width) / 2, top);
                        top += size.Height + 4;
                    }
                }

                float legendWidth = 0;
                if (chart.ShowLegend && series.Count > 0)
                    legendWidth = DrawLegend(g, chart, series, width, top);

                using (var labelFont = ToFont(chart.ValueAxis.TickLabels.Font, 9, false))
                {
                    float left = 50 + (string.IsNullOrEmpty(chart.ValueAxis.Title.Text) ? 0 : 18);
                    float bottom = height - 30 - (string.IsNullOrEmpty(chart.CategoryAxis.Title.Text) ? 0 : 18);
                    var plot = new RectangleF(left, top + 4, Math.Max(width - left - legendWidth - 16, 10), Math.Max(bottom - top - 4, 10));
                    using (var plotBrush = new SolidBrush(Fill(chart.PlotArea.Area.ForegroundColor, Color.White)))
                        g.FillRectangle(plotBrush, plot);

                    var xs = data.SelectMany(d => d.Item1).Where(v => !double.IsNaN(v)).ToList();
                    var ys = data.SelectMany(d => d.Item2).Where(v => !double.IsNaN(v)).ToList();
                    var xScale = new Scale(chart.CategoryAxis, xs, plot.Left, plot.Right);
                    var yScale = new Scale(chart.ValueAxis, ys, plot.Bottom, plot.Top);
                    DrawAxes(g, chart, plot, xScale, yScale, labelFont);

                    for (int i = 0; i < series.Count; i++)
                        DrawSeries(g, chart, series[i], data[i].Item1, data[i].Item2, xScale, yScale, i, series.Count, plot);
                }

                using (var png = new MemoryStream())
                {
                    bitmap.Save(png, ImageFormat.Png);
                    png.Position = 0;
                    png.CopyTo(stream);
                }
            }
        }

        private static Color Fill(Color color, Color fallback) => color.IsEmpty ? fallback : color;

        private static System.Drawing.Font ToFont(Font font, float defaultSize, bool bold)
        {
            var style = (font.IsBold || bold ? FontStyle.Bold : FontStyle.Regular) | (font.IsItalic ? FontStyle.Italic : FontStyle.Regular);
            float size = font.DoubleSize > 0 ? (float)font.DoubleSize : defaultSize;
            try
            {
                return new System.Drawing.Font(font.Name ?? "Arial", size, style);
            }
            catch (ArgumentException)
            {
                return new System.Drawing.Font(FontFamily.GenericSansSerif, size, style);
            }
        }

        private static Color SeriesColor(Series series, int index)
        {
            if (!series.Border.Color.IsEmpty)
                return series.Border.Color;
            if (!series.Area.ForegroundColor.IsEmpty)
                return series.Area.ForegroundColor;
            return Palette[index % Palette.Length];
        }

        private static float DrawLegend(Graphics g, Chart chart, List<Series> series, int width, float top)
        {
            using (var font = ToFont(chart.Legend.Font, 9, false))
            {
                var visible = series.Select((s, i) => new { s, i }).Where(x => !x.s.LegendEntry.IsDeleted).ToList();
                if (visible.Count == 0)
                    return 0;
                float textWidth = visible.Max(x => g.MeasureString(x.s.Name ?? $"Series{x.i + 1}", font).Width);
                float legendWidth = textWidth + 28;
                float y = top + 10;
                foreach (var entry in visible)
                {
                    using (var brush = new SolidBrush(SeriesColor(entry.s, entry.i)))
                        g.FillRectangle(brush, width - legendWidth - 4, y + 3, 12, 8);
                    g.DrawString(entry.s.Name ?? $"Series{entry.i + 1}", font, Brushes.Black, width - legendWidth + 12, y);
                    y += font.GetHeight(g) + 2;
                }

                return legendWidth;
            }
        }

        private static void DrawAxes(Graphics g, Chart chart, RectangleF plot, Scale x, Scale y, System.Drawing.Font font)
        {
            using (var grid = new Pen(Color.FromArgb(217, 217, 217)))
            {
                foreach (var tick in y.Ticks())
                {
                    float py = y.Map(tick);
                    if (chart.ValueAxis.MajorGridLines.IsVisible)
                        g.DrawLine(grid, plot.Left, py, plot.Right, py);
                    if (chart.ValueAxis.TickLabelPosition != TickLabelPositionType.None)
                    {
                        string label = Format(tick, chart.ValueAxis.TickLabels.NumberFormat);
                        var size = g.MeasureString(label, font);
                        g.DrawString(label, font, Brushes.Black, plot.Left - size.Width - 2, py - size.Height / 2);
                    }
                }

                foreach (var tick in x.Ticks())
                {
                    float px = x.Map(tick);
                    if (chart.CategoryAxis.MajorGridLines.IsVisible)
                        g.DrawLine(grid, px, plot.Top, px, plot.Bottom);
                    if (chart.CategoryAxis.TickLabelPosition != TickLabelPositionType.None)
                    {
                        string label = Format(tick, chart.CategoryAxis.TickLabels.NumberFormat);
                        var size = g.MeasureString(label, font);
                        g.DrawString(label, font, Brushes.Black, px - size.Width / 2, plot.Bottom + 2);
                    }
                }
            }

            g.DrawLine(Pens.Black, plot.Left, plot.Bottom, plot.Right, plot.Bottom);
            g.DrawLine(Pens.Black, plot.Left, plot.Top, plot.Left, plot.Bottom);
            using (var titleFont = ToFont(chart.CategoryAxis.Title.Font, 10, true))
            {
                if (!string.IsNullOrEmpty(chart.CategoryAxis.Title.Text))
                {
                    var size = g.MeasureString(chart.CategoryAxis.Title.Text, titleFont);
                    g.DrawString(chart.CategoryAxis.Title.Text, titleFont, Brushes.Black, plot.Left + (plot.Width - size.Width) / 2, plot.Bottom + 16);
                }
            }

            using (var titleFont = ToFont(chart.ValueAxis.Title.Font, 10, true))
            {
                if (!string.IsNullOrEmpty(chart.ValueAxis.Title.Text))
                {
                    var size = g.MeasureString(chart.ValueAxis.Title.Text, titleFont);
                    var state = g.Save();
                    g.TranslateTransform(4, plot.Top + (plot.Height + size.Width) / 2);
                    g.RotateTransform(-90);
                    g.DrawString(chart.ValueAxis.Title.Text, titleFont, Brushes.Black, 0, 0);
                    g.Restore(state);
                }
            }
        }

        private static string Format(double value, string numberFormat)
        {
            if (!string.IsNullOrEmpty(numberFormat) && numberFormat != "General")
            {
                try
                {
                    return new ExcelNumberFormat.NumberFormat(numberFormat).Format(value, System.Globalization.CultureInfo.CurrentCulture);
                }
                catch (Exception)
                {
                    // An unreadable format falls back to the plain number.
                }
            }

            return value.ToString("G4", System.Globalization.CultureInfo.CurrentCulture);
        }

        private static void DrawSeries(Graphics g, Chart chart, Series series, double[] xs, double[] ys, Scale x, Scale y, int index, int count, RectangleF plot)
        {
            var color = SeriesColor(series, index);
            var type = series.Type;
            var points = new List<PointF>();
            for (int i = 0; i < ys.Length; i++)
            {
                double xv = i < xs.Length ? xs[i] : i + 1;
                if (double.IsNaN(xv) || double.IsNaN(ys[i]) || !x.CanMap(xv) || !y.CanMap(ys[i]))
                    continue;
                points.Add(new PointF(x.Map(xv), y.Map(ys[i])));
            }

            g.SetClip(plot);
            if (type == ChartType.Column)
            {
                float barWidth = Math.Max(2, plot.Width / Math.Max(ys.Length, 1) / (count + 1));
                using (var brush = new SolidBrush(color))
                {
                    foreach (var p in points)
                        g.FillRectangle(brush, p.X - barWidth * count / 2 + index * barWidth, Math.Min(p.Y, plot.Bottom), barWidth, Math.Abs(plot.Bottom - p.Y));
                }
            }
            else
            {
                bool lines = type != ChartType.Scatter && series.Border.IsVisible;
                if (lines && points.Count > 1)
                {
                    using (var pen = new Pen(color, (float)Math.Max(series.Border.WeightPt * CellsHelper.DPI / 72.0, 1)))
                    {
                        if (series.Border.Style == Drawing.LineType.Dash) pen.DashStyle = DashStyle.Dash;
                        else if (series.Border.Style == Drawing.LineType.Dot) pen.DashStyle = DashStyle.Dot;
                        else if (series.Border.Style == Drawing.LineType.DashDot) pen.DashStyle = DashStyle.DashDot;
                        if (type == ChartType.ScatterConnectedByCurvesWithDataMarker || type == ChartType.ScatterConnectedByCurvesWithoutDataMarker || type == ChartType.ScatterConnectedByCurvesWithoutMarkers)
                            g.DrawCurve(pen, points.ToArray());
                        else
                            g.DrawLines(pen, points.ToArray());
                    }
                }

                bool markers = series.Marker.MarkerStyle != ChartMarkerType.None
                    && type != ChartType.ScatterConnectedByCurvesWithoutDataMarker
                    && type != ChartType.ScatterConnectedByCurvesWithoutMarkers
                    && type != ChartType.ScatterConnectedByLinesWithoutDataMarker;
                if (markers)
                {
                    var markerColor = series.Marker.Area.ForegroundColor.IsEmpty ? color : series.Marker.Area.ForegroundColor;
                    float size = Math.Max(series.Marker.MarkerSize, 2);
                    using (var brush = new SolidBrush(markerColor))
                    {
                        foreach (var p in points)
                            DrawMarker(g, brush, series.Marker.MarkerStyle, p, size);
                    }
                }
            }

            g.ResetClip();
        }

        private static void DrawMarker(Graphics g, Brush brush, ChartMarkerType style, PointF p, float size)
        {
            float h = size / 2;
            switch (style)
            {
                case ChartMarkerType.Square:
                    g.FillRectangle(brush, p.X - h, p.Y - h, size, size);
                    break;
                case ChartMarkerType.Diamond:
                    g.FillPolygon(brush, new[] { new PointF(p.X, p.Y - h), new PointF(p.X + h, p.Y), new PointF(p.X, p.Y + h), new PointF(p.X - h, p.Y) });
                    break;
                case ChartMarkerType.Triangle:
                    g.FillPolygon(brush, new[] { new PointF(p.X, p.Y - h), new PointF(p.X + h, p.Y + h), new PointF(p.X - h, p.Y + h) });
                    break;
                default:
                    g.FillEllipse(brush, p.X - h, p.Y - h, size, size);
                    break;
            }
        }

        /// <summary>Maps values of one axis (linear or logarithmic) onto pixels.</summary>
        private sealed class Scale
        {
            private readonly bool log;
            private readonly double logBase;
            private readonly double min;
            private readonly double max;
            private readonly float from;
            private readonly float to;
            private readonly double step;

            public Scale(Axis axis, List<double> values, float from, float to)
            {
                this.log = axis.IsLogarithmic;
                this.logBase = axis.LogBase > 1 ? axis.LogBase : 10;
                this.from = from;
                this.to = to;
                var usable = this.log ? values.Where(v => v > 0).ToList() : values;
                double lo = usable.Count > 0 ? usable.Min() : 0;
                double hi = usable.Count > 0 ? usable.Max() : 1;
                if (this.log)
                {
                    lo = Math.Pow(this.logBase, Math.Floor(Math.Log(lo, this.logBase)));
                    hi = Math.Pow(this.logBase, Math.Ceiling(Math.Log(hi, this.logBase)));
                    if (hi <= lo) hi = lo * this.logBase;
                }
                else
                {
                    if (hi <= lo) { hi = lo + 1; }
                    double range = hi - lo;
                    double rough = range / 5;
                    double magnitude = Math.Pow(10, Math.Floor(Math.Log10(rough)));
                    double residual = rough / magnitude;
                    this.step = (residual > 5 ? 10 : residual > 2 ? 5 : residual > 1 ? 2 : 1) * magnitude;
                    lo = lo >= 0 && lo < range ? 0 : Math.Floor(lo / this.step) * this.step;
                    hi = Math.Ceiling(hi / this.step) * this.step;
                }

                if (!axis.IsAutomaticMinValue && axis.MinValue != null) lo = Convert.ToDouble(axis.MinValue);
                if (!axis.IsAutomaticMaxValue && axis.MaxValue != null) hi = Convert.ToDouble(axis.MaxValue);
                if (axis.MajorUnit > 0 && !this.log) this.step = axis.MajorUnit;
                if (hi <= lo) hi = lo + (this.step > 0 ? this.step : 1);
                if (this.step <= 0) this.step = (hi - lo) / 5;
                this.min = lo;
                this.max = hi;
            }

            public bool CanMap(double value) => !this.log || value > 0;

            public float Map(double value)
            {
                double t = this.log
                    ? (Math.Log(value, this.logBase) - Math.Log(this.min, this.logBase)) / (Math.Log(this.max, this.logBase) - Math.Log(this.min, this.logBase))
                    : (value - this.min) / (this.max - this.min);
                return (float)(this.from + (this.to - this.from) * t);
            }

            public IEnumerable<double> Ticks()
            {
                if (this.log)
                {
                    for (double v = this.min; v <= this.max * 1.0000001; v *= this.logBase)
                        yield return v;
                    yield break;
                }

                for (int i = 0; ; i++)
                {
                    double v = this.min + i * this.step;
                    if (v > this.max + this.step * 1e-9 || i > 1000)
                        yield break;
                    yield return v;
                }
            }
        }
    }
}
