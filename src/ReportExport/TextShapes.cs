using System;
using System.Drawing;
using Aspose.Slides;
using NormeRex.Data.Xml;

namespace ReportExport
{
    /// <summary>
    /// Text on slides: the report font on portions, text boxes filled from report elements, and watermarks.
    /// </summary>
    internal static class TextShapes
    {
        private const float WatermarkFontSize = 48;

        /// <summary>
        /// The report font (name and size) on a portion.
        /// </summary>
        internal static void ApplyPortionFormat(IPortion portion, WatermarkSettingsBase settings)
        {
            ApplyBasePortionFormat(portion.PortionFormat, settings);
        }

        /// <summary>
        /// The report font (name and size) on a portion format.
        /// </summary>
        internal static void ApplyBasePortionFormat(IBasePortionFormat portionFormat, WatermarkSettingsBase settings)
        {
            FontFormatter.ApplyPortionFont(portionFormat, settings);
        }

        internal static void SetPortionText(IPortion portion, string text)
        {
            portion.Text = text ?? string.Empty;
        }

        /// <summary>
        /// Writes the element's text lines into the shape in the report font, black on no fill.
        /// </summary>
        internal static void FillShapeFromElement(IAutoShape shape, BaseReportElement element, WatermarkSettingsBase settings)
        {
            shape.FillFormat.FillType = FillType.NoFill;
            shape.LineFormat.FillFormat.FillType = FillType.NoFill;
            shape.TextFrame.Text = string.Join(Environment.NewLine, element.Text ?? new string[0]);
            shape.TextFrame.TextFrameFormat.WrapText = NullableBool.True;
            foreach (var paragraph in shape.TextFrame.Paragraphs)
            {
                paragraph.ParagraphFormat.Alignment = TextAlignment.Left;
                foreach (var portion in paragraph.Portions)
                {
                    portion.PortionFormat.FillFormat.FillType = FillType.Solid;
                    portion.PortionFormat.FillFormat.SolidFillColor.Color = Color.Black;
                    ApplyPortionFormat(portion, settings);
                }
            }
        }

        /// <summary>
        /// Adds the watermark text over the shapes' area in large grey letters; the transparency (0 to 1, a value
        /// outside that gives 0.9) is the letters' alpha. On a chart the shape covers the chart, else the slide.
        /// </summary>
        internal static void AddRotatedWatermark(IShapeCollection shapes, string text, double transparency, bool onChart)
        {
            if (string.IsNullOrEmpty(text))
                return;
            if (transparency < 0 || transparency > 1)
                transparency = 0.9;

            float width = onChart ? 400 : 720, height = onChart ? 300 : 540;
            var shape = shapes.AddAutoShape(ShapeType.Rectangle, 0, 0, width, height);
            shape.FillFormat.FillType = FillType.NoFill;
            shape.LineFormat.FillFormat.FillType = FillType.NoFill;
            shape.TextFrame.Text = text;
            shape.TextFrame.TextFrameFormat.CenterText = NullableBool.True;
            var colour = Color.FromArgb((int)Math.Round(255 * (1 - transparency)), Color.Gray);
            foreach (var paragraph in shape.TextFrame.Paragraphs)
            {
                paragraph.ParagraphFormat.Alignment = TextAlignment.Center;
                foreach (var portion in paragraph.Portions)
                {
                    portion.PortionFormat.FontHeight = WatermarkFontSize;
                    portion.PortionFormat.LatinFont = new FontData(WatermarkSettingsBase.WatermarkFontName);
                    portion.PortionFormat.FillFormat.FillType = FillType.Solid;
                    portion.PortionFormat.FillFormat.SolidFillColor.Color = colour;
                }
            }
            shape.ShapeLock.SelectLocked = true;
            shape.ShapeLock.PositionLocked = true;
            shape.ShapeLock.SizeLocked = true;
        }
    }
}
