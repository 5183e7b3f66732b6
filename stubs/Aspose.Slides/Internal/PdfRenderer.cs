// Stand-in for the outside library Aspose.Slides, handing the work on to OpenXml/PDFsharp.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Aspose.Slides.Charts;
using Aspose.Words.Internal;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace Aspose.Slides.Internal
{
    /// <summary>
    /// Draws each slide on a PDF page with PDFsharp: shapes with their fills, lines and wrapped
    /// text, pictures, tables and charts (axes, series as points, lines or columns, title and
    /// legend). Shapes kept from a template that the stand-in does not model (groups, connectors,
    /// other frames) are not drawn.
    /// </summary>
    internal static class PdfRenderer
    {
        private const float DefaultFontSize = 18;

        internal static void Write(Presentation presentation, Stream stream)
        {
            FontFiles.Install();
            using (var pdf = new PdfDocument())
            {
                var size = presentation.Size.Size;
                foreach (var slide in presentation.SlideList.List)
                {
                    var page = pdf.AddPage();
                    page.Width = XUnit.FromPoint(size.Width);
                    page.Height = XUnit.FromPoint(size.Height);
                    using (var g = XGraphics.FromPdfPage(page))
                    {
                        foreach (var shape in slide.ShapeList.List)
                            DrawShape(g, shape, 0, 0);
                    }
                }

                if (pdf.PageCount == 0)
                    pdf.AddPage();
                pdf.Save(stream, false);
            }
        }

        private static void DrawShape(XGraphics g, Shape shape, double dx, double dy)
        {
            var rect = new XRect(shape.X + dx, shape.Y + dy, Math.Max(0, shape.Width), Math.Max(0, shape.Height));
            switch (shape)
            {
                case AutoShape auto:
                    var brush = Brush(auto.Fill);
                    var pen = Pen(auto.Line);
                    if (auto.ShapeType == ShapeType.Ellipse)
                        DrawEllipse(g, pen, brush, rect);
                    else if (auto.ShapeType == ShapeType.Line)
                        g.DrawLine(pen ?? XPens.Black, rect.Left, rect.Top, rect.Right, rect.Bottom);
                    else
                        DrawRectangle(g, pen, brush, rect);
                    DrawText(g, auto.Frame, new XRect(rect.X + 7.2, rect.Y + 3.6, Math.Max(1, rect.Width - 14.4), Math.Max(1, rect.Height - 7.2)));
                    break;
                case PictureFrame picture when picture.Image != null:
                    using (var data = new MemoryStream(picture.Image.Bytes))
                        g.DrawImage(XImage.FromStream(data), rect);
                    break;
                case Table table:
                    DrawTable(g, table, rect.X, rect.Y);
                    break;
                case Chart chart:
                    DrawChart(g, chart, rect);
                    foreach (var user in chart.User.List.List)
                        DrawShape(g, user, rect.X, rect.Y);
                    break;
            }
        }

        private static void DrawRectangle(XGraphics g, XPen pen, XBrush brush, XRect rect)
        {
            if (brush != null)
                g.DrawRectangle(brush, rect);
            if (pen != null)
                g.DrawRectangle(pen, rect);
        }

        private static void DrawEllipse(XGraphics g, XPen pen, XBrush brush, XRect rect)
        {
            if (brush != null)
                g.DrawEllipse(brush, rect);
            if (pen != null)
                g.DrawEllipse(pen, rect);
        }

        private static XColor ToXColor(System.Drawing.Color color)
        {
            return XColor.FromArgb(color.A, color.R, color.G, color.B);
        }

        private static XBrush Brush(FillFormat fill)
        {
            switch (fill.FillType)
            {
                case FillType.Solid:
                    return new XSolidBrush(ToXColor(fill.SolidFillColor.Color));
                case FillType.Gradient:
                    var first = fill.GradientFormat.GradientStops.FirstOrDefault();
                    return first == null ? null : new XSolidBrush(ToXColor(first.Color.Color));
                case FillType.Pattern:
                    return new XSolidBrush(ToXColor(fill.PatternFormat.ForeColor.Color));
                default:
                    return null;
            }
        }

        private static XPen Pen(LineFormat line)
        {
            var fill = (FillFormat)line.FillFormat;
            if (fill.FillType != FillType.Solid)
                return null;
            var pen = new XPen(ToXColor(fill.SolidFillColor.Color), double.IsNaN(line.Width) ? 0.75 : line.Width);
            if (line.DashStyle == LineDashStyle.Dash)
                pen.DashStyle = XDashStyle.Dash;
            else if (line.DashStyle == LineDashStyle.Dot)
                pen.DashStyle = XDashStyle.Dot;
            else if (line.DashStyle == LineDashStyle.DashDot)
                pen.DashStyle = XDashStyle.DashDot;
            else if (line.DashStyle == LineDashStyle.SystemDashDotDot)
                pen.DashStyle = XDashStyle.DashDotDot;
            return pen;
        }

        private static XFont FontOf(PortionFormat format)
        {
            var size = float.IsNaN(format.FontHeight) || format.FontHeight <= 0 ? DefaultFontSize : format.FontHeight;
            var name = format.LatinFont?.FontName ?? format.ComplexScriptFont?.FontName ?? "Calibri";
            return new XFont(name, size, format.FontBold == NullableBool.True ? XFontStyleEx.Bold : XFontStyleEx.Regular);
        }

        private static XBrush TextBrush(PortionFormat format)
        {
            return format.Fill.FillType == FillType.Solid ? new XSolidBrush(ToXColor(format.Fill.SolidFillColor.Color)) : XBrushes.Black;
        }

        /// <summary>Draws the paragraphs from the top of the box, words wrapped at its width.</summary>
        private static void DrawText(XGraphics g, TextFrame frame, XRect box)
        {
            var y = box.Y;
            var wrap = frame.Format.WrapText != NullableBool.False;
            foreach (var paragraph in frame.ParagraphList)
            {
                var words = new List<(string text, PortionFormat format, XFont font)>();
                foreach (var portion in paragraph.PortionList)
                {
                    var font = FontOf(portion.Format);
                    foreach (var piece in SplitWords(portion.Text))
                        words.Add((piece, portion.Format, font));
                }

                var lineHeight = words.Select(w => w.font.GetHeight()).DefaultIfEmpty(FontOf(paragraph.PortionList.FirstOrDefault()?.Format ?? new PortionFormat()).GetHeight()).Max();
                var line = new List<(string text, PortionFormat format, XFont font, double width)>();
                void Flush()
                {
                    var width = line.Sum(l => l.width);
                    var x = paragraph.Format.Alignment == TextAlignment.Center ? box.X + (box.Width - width) / 2
                        : paragraph.Format.Alignment == TextAlignment.Right ? box.X + box.Width - width : box.X;
                    foreach (var (text, format, font, w) in line)
                    {
                        g.DrawString(text, font, TextBrush(format), new XRect(x, y, w + 1, lineHeight), XStringFormats.TopLeft);
                        if (format.StrikethroughType == TextStrikethroughType.Single)
                            g.DrawLine(new XPen(XColors.Black, 0.5), x, y + lineHeight * 0.55, x + w, y + lineHeight * 0.55);
                        x += w;
                    }

                    line.Clear();
                    y += lineHeight;
                }

                foreach (var (text, format, font) in words)
                {
                    if (text == "\v")
                    {
                        Flush();
                        continue;
                    }

                    var width = g.MeasureString(text, font).Width;
                    if (wrap && line.Count > 0 && line.Sum(l => l.width) + width > box.Width && text.Trim().Length > 0)
                        Flush();
                    if (line.Count == 0 && text.Trim().Length == 0)
                        continue;
                    line.Add((text, format, font, width));
                }

                Flush();
            }
        }

        private static IEnumerable<string> SplitWords(string text)
        {
            var word = new System.Text.StringBuilder();
            foreach (var c in text)
            {
                if (c == ' ' || c == '\v')
                {
                    if (word.Length > 0)
                        yield return word.ToString();
                    word.Clear();
                    yield return c.ToString();
                    continue;
                }

                word.Append(c);
            }

            if (word.Length > 0)
                yield return word.ToString();
        }

        private static void DrawTable(XGraphics g, Table table, double left, double top)
        {
            var xs = new double[table.ColumnList.Length + 1];
            xs[0] = left;
            for (var c = 0; c < table.ColumnList.Length; c++)
                xs[c + 1] = xs[c] + table.ColumnList[c].Width;
            var ys = new double[table.RowList.Length + 1];
            ys[0] = top;
            for (var r = 0; r < table.RowList.Length; r++)
                ys[r + 1] = ys[r] + table.RowHeight(r);
            for (var c = 0; c < table.ColumnList.Length; c++)
            {
                for (var r = 0; r < table.RowList.Length; r++)
                {
                    var cell = table.Cells[c, r];
                    if (cell.Master != cell)
                        continue;
                    var rect = new XRect(xs[c], ys[r], xs[Math.Min(xs.Length - 1, c + cell.ColSpan)] - xs[c], ys[Math.Min(ys.Length - 1, r + cell.RowSpan)] - ys[r]);
                    var brush = Brush(cell.Format.Fill);
                    if (brush != null)
                        g.DrawRectangle(brush, rect);
                    DrawText(g, cell.Frame, new XRect(rect.X + cell.MarginLeft, rect.Y + cell.MarginTop, Math.Max(1, rect.Width - cell.MarginLeft - cell.MarginRight), rect.Height));
                    DrawBorder(g, cell.Format.Top, rect.Left, rect.Top, rect.Right, rect.Top);
                    DrawBorder(g, cell.Format.Bottom, rect.Left, rect.Bottom, rect.Right, rect.Bottom);
                    DrawBorder(g, cell.Format.Left, rect.Left, rect.Top, rect.Left, rect.Bottom);
                    DrawBorder(g, cell.Format.Right, rect.Right, rect.Top, rect.Right, rect.Bottom);
                }
            }
        }

        private static void DrawBorder(XGraphics g, LineFormat line, double x1, double y1, double x2, double y2)
        {
            var pen = Pen(line);
            if (pen != null)
                g.DrawLine(pen, x1, y1, x2, y2);
        }

        private static readonly XColor[] Palette =
        {
            XColor.FromArgb(0x4F, 0x81, 0xBD), XColor.FromArgb(0xC0, 0x50, 0x4D), XColor.FromArgb(0x9B, 0xBB, 0x59),
            XColor.FromArgb(0x80, 0x64, 0xA2), XColor.FromArgb(0x4B, 0xAC, 0xC6), XColor.FromArgb(0xF7, 0x96, 0x46),
        };

        /// <summary>A plain drawing of the chart: frame, title, axes with their end values, series, legend.</summary>
        private static void DrawChart(XGraphics g, Chart chart, XRect rect)
        {
            var background = Brush(chart.Fill);
            if (background != null)
                g.DrawRectangle(background, rect);
            var border = Pen(chart.Line);
            if (border != null)
                g.DrawRectangle(border, rect);
            var small = new XFont("Calibri", 9, XFontStyleEx.Regular);
            var top = rect.Y + 8;
            if (chart.HasTitle && chart.Title.Frame != null)
            {
                var format = chart.Title.Frame.ParagraphList.SelectMany(p => p.PortionList).FirstOrDefault()?.Format ?? new PortionFormat();
                var titleFont = FontOf(format);
                var height = titleFont.GetHeight();
                g.DrawString(chart.Title.Frame.Text, titleFont, TextBrush(format), new XRect(rect.X, top, rect.Width, height), XStringFormats.TopCenter);
                top += height + 4;
            }

            var series = chart.Data.SeriesList.List;
            var legendWidth = chart.HasLegend && series.Count > 0 ? Math.Min(120, rect.Width / 4) : 0;
            var plot = new XRect(rect.X + 45, top, Math.Max(10, rect.Width - 60 - legendWidth), Math.Max(10, rect.Bottom - top - 35));
            g.DrawRectangle(XPens.Gray, plot);

            var xs = new List<double>();
            var ys = new List<double>();
            foreach (var s in series)
            {
                for (var i = 0; i < s.Points.List.Count; i++)
                {
                    var point = s.Points.List[i];
                    xs.Add(chart.IsScatter ? point.X ?? i : i);
                    if (point.Y != null)
                        ys.Add(point.Y.Value);
                }
            }

            var (xMin, xMax) = Range(chart.AxesData.Horizontal, xs, chart.IsScatter ? (double?)null : -0.5, chart.IsScatter ? (double?)null : Math.Max(0, chart.Data.CategoryList.Count - 1) + 0.5);
            var (yMin, yMax) = Range(chart.AxesData.Vertical, ys, chart.IsScatter ? (double?)null : Math.Min(0, ys.DefaultIfEmpty(0).Min()), null);
            double X(double v) => plot.X + Scale(chart.AxesData.Horizontal, v, xMin, xMax) * plot.Width;
            double Y(double v) => plot.Bottom - Scale(chart.AxesData.Vertical, v, yMin, yMax) * plot.Height;

            g.DrawString(Label(yMax), small, XBrushes.Black, new XRect(rect.X, plot.Y - 5, 42, 10), XStringFormats.TopRight);
            g.DrawString(Label(yMin), small, XBrushes.Black, new XRect(rect.X, plot.Bottom - 5, 42, 10), XStringFormats.TopRight);
            if (chart.IsScatter)
            {
                g.DrawString(Label(xMin), small, XBrushes.Black, new XRect(plot.X - 20, plot.Bottom + 2, 40, 10), XStringFormats.TopCenter);
                g.DrawString(Label(xMax), small, XBrushes.Black, new XRect(plot.Right - 20, plot.Bottom + 2, 40, 10), XStringFormats.TopCenter);
            }
            else
            {
                var categories = chart.Data.CategoryList.List;
                for (var i = 0; i < categories.Count; i++)
                {
                    var text = Convert.ToString(categories[i].Value, CultureInfo.InvariantCulture) ?? string.Empty;
                    g.DrawString(text, small, XBrushes.Black, new XRect(X(i) - 30, plot.Bottom + 2, 60, 10), XStringFormats.TopCenter);
                }
            }

            var horizontalTitle = chart.AxesData.Horizontal.HasTitle ? chart.AxesData.Horizontal.TitleData.Frame?.Text : null;
            if (!string.IsNullOrEmpty(horizontalTitle))
                g.DrawString(horizontalTitle, small, XBrushes.Black, new XRect(plot.X, plot.Bottom + 14, plot.Width, 12), XStringFormats.TopCenter);

            for (var s = 0; s < series.Count; s++)
            {
                var color = SeriesColor(series[s], s);
                var points = series[s].Points.List;
                if (chart.IsScatter)
                {
                    var placed = points.Where(p => p.X != null && p.Y != null).Select(p => new XPoint(X(p.X.Value), Y(p.Y.Value))).ToArray();
                    if (series[s].Type != ChartType.ScatterWithMarkers && placed.Length > 1)
                        g.DrawLines(new XPen(color, double.IsNaN(series[s].FormatData.LineData.Width) ? 1.5 : series[s].FormatData.LineData.Width), placed);
                    var markers = series[s].Type == ChartType.ScatterWithMarkers || series[s].Type == ChartType.ScatterWithSmoothLinesAndMarkers;
                    if (markers && series[s].MarkerData.Symbol != MarkerStyleType.None)
                    {
                        var size = Math.Max(2, series[s].MarkerData.Size) * 0.75;
                        foreach (var point in placed)
                            g.DrawEllipse(new XSolidBrush(color), point.X - size / 2, point.Y - size / 2, size, size);
                    }
                }
                else
                {
                    var slot = plot.Width / Math.Max(1, Math.Max(chart.Data.CategoryList.Count, points.Count)) * 0.7;
                    var width = slot / Math.Max(1, series.Count);
                    for (var i = 0; i < points.Count; i++)
                    {
                        var value = points[i].Y ?? 0;
                        var x = X(i) - slot / 2 + s * width;
                        var y1 = Y(Math.Max(value, 0));
                        var y2 = Y(Math.Min(value, 0));
                        g.DrawRectangle(new XSolidBrush(color), x, y1, width, Math.Max(0, y2 - y1));
                    }
                }
            }

            if (legendWidth > 0)
            {
                var y = plot.Y;
                for (var s = 0; s < series.Count; s++)
                {
                    if (chart.LegendData.EntryList.Map.TryGetValue(s, out var entry) && entry.Hide)
                        continue;
                    g.DrawRectangle(new XSolidBrush(SeriesColor(series[s], s)), plot.Right + 10, y + 2, 8, 8);
                    g.DrawString(series[s].Name, small, XBrushes.Black, new XRect(plot.Right + 22, y, legendWidth - 24, 12), XStringFormats.TopLeft);
                    y += 14;
                }
            }
        }

        private static XColor SeriesColor(ChartSeries series, int index)
        {
            var fill = series.FormatData.FillData;
            if (fill.FillType == FillType.Solid)
                return ToXColor(fill.SolidFillColor.Color);
            var line = (FillFormat)series.FormatData.LineData.FillFormat;
            if (line.FillType == FillType.Solid)
                return ToXColor(line.SolidFillColor.Color);
            return Palette[index % Palette.Length];
        }

        private static (double, double) Range(Axis axis, List<double> values, double? autoMin, double? autoMax)
        {
            var min = axis.IsAutomaticMinValue ? autoMin ?? values.DefaultIfEmpty(0).Min() : axis.MinValue;
            var max = axis.IsAutomaticMaxValue ? autoMax ?? values.DefaultIfEmpty(1).Max() : axis.MaxValue;
            if (axis.IsLogarithmic && min <= 0)
                min = values.Where(v => v > 0).DefaultIfEmpty(1).Min();
            if (max <= min)
                max = min + 1;
            return (min, max);
        }

        private static double Scale(Axis axis, double value, double min, double max)
        {
            if (axis.IsLogarithmic && value > 0 && min > 0)
                return (Math.Log10(value) - Math.Log10(min)) / (Math.Log10(max) - Math.Log10(min));
            return (value - min) / (max - min);
        }

        private static string Label(double value)
        {
            return value.ToString("G4", CultureInfo.InvariantCulture);
        }
    }
}
