// Stand-in for the outside library Aspose.Words, handing the work on to OpenXml/PDFsharp.
using System;
using System.Collections.Generic;
using System.IO;
using Aspose.Words.Drawing;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace Aspose.Words.Internal
{
    /// <summary>Draws the laid-out pages into a PDF with PDFsharp.</summary>
    internal static class PdfRenderer
    {
        internal static void Write(Document doc, Stream stream)
        {
            var layout = PageLayout.Run(doc);
            using (var pdf = new PdfDocument())
            {
                var images = new Dictionary<byte[], XImage>();
                foreach (var laid in layout.Pages)
                {
                    var page = pdf.AddPage();
                    page.Width = XUnit.FromPoint(laid.Width);
                    page.Height = XUnit.FromPoint(laid.Height);
                    using (var g = XGraphics.FromPdfPage(page))
                    {
                        foreach (var op in laid.Ops)
                            Draw(g, op, laid, images);
                    }
                }

                pdf.Save(stream, false);
            }
        }

        private static void Draw(XGraphics g, Op op, PageLayout.Page page, Dictionary<byte[], XImage> images)
        {
            switch (op)
            {
                case FillOp fill:
                    g.DrawRectangle(new XSolidBrush(ToXColor(fill.Color)), fill.X, fill.Y, fill.Width, fill.Height);
                    break;
                case LineOp line:
                    var pen = new XPen(ToXColor(line.Color), line.Width);
                    if (line.Dotted)
                        pen.DashStyle = XDashStyle.Dot;
                    g.DrawLine(pen, line.X, line.Y, line.X + line.X2, line.Y + line.Y2);
                    break;
                case TextOp text:
                    var color = ToXColor(text.Source.ShownColor);
                    g.DrawString(text.Text, text.Font, new XSolidBrush(color), new XRect(text.X, text.Y, text.Width + 1, text.Height), XStringFormats.TopLeft);
                    var thickness = System.Math.Max(0.5, text.Font.Size / 18);
                    if (text.Source.ShownUnderline)
                        g.DrawLine(new XPen(color, thickness), text.X, text.Y + text.Height * 0.92, text.X + text.Width, text.Y + text.Height * 0.92);
                    if (text.Source.StrikeThrough)
                        g.DrawLine(new XPen(color, thickness), text.X, text.Y + text.Height * 0.55, text.X + text.Width, text.Y + text.Height * 0.55);
                    break;
                case ShapeOp shape:
                    DrawShape(g, shape.Shape, new XRect(shape.X, shape.Y, shape.Width, shape.Height), images);
                    break;
                case FloatingOp floating:
                    DrawFloating(g, floating, page, images);
                    break;
            }
        }

        private static void DrawShape(XGraphics g, Shape shape, XRect rect, Dictionary<byte[], XImage> images)
        {
            if (shape.ImageBytes != null)
            {
                if (!images.TryGetValue(shape.ImageBytes, out var image))
                {
                    image = XImage.FromStream(new MemoryStream(shape.ImageBytes));
                    images[shape.ImageBytes] = image;
                }

                g.DrawImage(image, rect);
                return;
            }

            var fill = new XSolidBrush(ToXColor(shape.Fill.Color, shape.Fill.Opacity));
            var pen = shape.StrokeColor.A == 0 ? null : new XPen(ToXColor(shape.StrokeColor), 0.75);
            switch (shape.ShapeType)
            {
                case ShapeType.Ellipse:
                    if (pen == null)
                        g.DrawEllipse(fill, rect);
                    else
                        g.DrawEllipse(pen, fill, rect);
                    break;
                case ShapeType.Line:
                    g.DrawLine(pen ?? XPens.Black, rect.Left, rect.Top, rect.Right, rect.Top);
                    break;
                case ShapeType.TextPlainText:
                    DrawTextEffect(g, shape, rect);
                    break;
                default:
                    if (pen == null)
                        g.DrawRectangle(fill, rect);
                    else
                        g.DrawRectangle(pen, fill, rect);
                    break;
            }
        }

        /// <summary>A shape outside the text: centred as it says (else at its top), turned by its rotation.</summary>
        private static void DrawFloating(XGraphics g, FloatingOp op, PageLayout.Page page, Dictionary<byte[], XImage> images)
        {
            var shape = op.Shape;
            var x = shape.HorizontalAlignment == Aspose.Words.Drawing.HorizontalAlignment.Center ? (page.Width - shape.Width) / 2 : op.X;
            var y = shape.VerticalAlignment == Aspose.Words.Drawing.VerticalAlignment.Center ? (page.Height - shape.Height) / 2 : shape.Top;
            var rect = new XRect(x, y, shape.Width, shape.Height);
            var state = g.Save();
            if (shape.Rotation != 0)
                g.RotateAtTransform(shape.Rotation, new XPoint(rect.X + rect.Width / 2, rect.Y + rect.Height / 2));
            DrawShape(g, shape, rect, images);
            g.Restore(state);
        }

        private static void DrawTextEffect(XGraphics g, Shape shape, XRect rect)
        {
            var text = shape.TextPath.Text ?? string.Empty;
            if (text.Length == 0)
                return;
            var probe = new XFont(shape.TextPath.FontFamily ?? "Arial", 10, XFontStyleEx.Bold);
            var measured = g.MeasureString(text, probe);
            var size = System.Math.Max(1, System.Math.Min(10 * rect.Width / System.Math.Max(1, measured.Width), rect.Height * 0.8));
            var font = new XFont(shape.TextPath.FontFamily ?? "Arial", size, XFontStyleEx.Bold);
            g.DrawString(text, font, new XSolidBrush(ToXColor(shape.Fill.Color, shape.Fill.Opacity)), rect, XStringFormats.Center);
        }

        internal static XColor ToXColor(System.Drawing.Color color, double opacity = 1)
        {
            var alpha = (int)System.Math.Round(color.A * System.Math.Max(0, System.Math.Min(1, opacity)));
            return XColor.FromArgb(alpha, color.R, color.G, color.B);
        }
    }
}
