/*
 * Renders a heatmap legend: the minimum label on the left, the maximum label on the right, and a
 * green-yellow-red gradient bar outlined between them. As a standalone image it has a settable
 * width, 800 by default, and a height of LegendHeight. The static DrawHeatmapLegend is also called
 * by HeatmapRenderer to draw its legend. GetDoubleFormatedText also formats the cell values in
 * EndpointMatrixRenderer, so labels and cells share one number format.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using NormeRex.Data.Xml;

namespace NormeRex.Data.Persistence.RCI
{
    public class HeatmapScaleRenderer : RendererBase
    {
        /// <summary>
        /// Height used by every legend drawing and returned by HeatmapRenderer.GetLegendHeight.
        /// </summary>
        internal static float LegendHeight = 50;
        private readonly double minimum;
        private readonly double maximum;
        private float legendWidth = 800;

        public HeatmapScaleRenderer(double minimum, double maximum)
        {
            this.minimum = minimum;
            this.maximum = maximum;
        }

        public override void SetWidth(float width)
        {
            legendWidth = width;
        }

        protected override void DrawToGraphics(Graphics graphics)
        {
            // Pixel units match the pixel margins and widths used in DrawHeatmapLegend.
            graphics.PageUnit = GraphicsUnit.Pixel;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;

            graphics.Clear(TransparentBackground ? Color.Transparent : Color.White);
            // The standalone image uses the default Tahoma font and four significant figures.
            DrawHeatmapLegend(graphics, minimum, maximum, legendWidth);
        }

        protected override int GetWidth()
        {
            return (int) legendWidth;
        }

        protected override int GetHeight()
        {
            return (int) LegendHeight;
        }

        internal static void DrawHeatmapLegend(Graphics graphics, double minimum, double maximum, float legendWidth, string fontName = "Tahoma", Xml.NumericalFormatting numericalFormatting = null)
        {
            const float hMargin = 5;
            const float vMargin = 10;

            float minLength, maxLength;

            string minimumText = GetDoubleFormatedText(minimum,
                numericalFormatting);
            string maximumText = GetDoubleFormatedText(maximum,
                numericalFormatting);

            using (var font = new Font(fontName, 16))
            using (var blackBrush = new SolidBrush(Color.Black))
            {
                // Both label widths are measured before drawing so that the gradient bar can sit
                // between them.
                SizeF minTextSize = graphics.MeasureString(minimumText, font);
                minLength = minTextSize.Width;
                minTextSize = graphics.MeasureString(maximumText, font);
                maxLength = minTextSize.Width;

                graphics.DrawString(minimumText, font, blackBrush, hMargin, vMargin + 2);
                // The maximum label is right-aligned: its left edge is legendWidth minus its width
                // minus the margin.
                graphics.DrawString(maximumText, font, blackBrush, legendWidth - maxLength - hMargin, vMargin + 2);
            }

            // With width 800 and labels 40 and 50 wide, the bar spans x 50 to 740 and y 10 to 40,
            // leaving 5 px before the maximum label at 745.
            var gradientRectangle = new Rectangle((int)(hMargin + minLength + 5), (int)vMargin, (int)(legendWidth - hMargin * 2 - minLength - maxLength - 10), (int)(LegendHeight - vMargin * 2));
            // The two construction colours are replaced once InterpolationColors is set below.
            var gradientBrush = new LinearGradientBrush(gradientRectangle, Color.AliceBlue, Color.Aqua, LinearGradientMode.Horizontal);

            // Green at the minimum end, yellow at the midpoint and red at the maximum end.
            var blend = new ColorBlend(3)
            {
                Colors = new[] { Color.Green, Color.Yellow, Color.Red },
                Positions = new[] { 0f, 0.5f, 1f }
            };

            gradientBrush.InterpolationColors = blend;

            // The fill and the outline are both inset 1 px on each side horizontally from the
            // computed rectangle.
            graphics.FillRectangle(gradientBrush, new Rectangle(gradientRectangle.X + 1, gradientRectangle.Y, gradientRectangle.Width - 2, gradientRectangle.Height));

            using (var pen = new Pen(Color.Black))
            {
                graphics.DrawRectangle(pen,
                    new Rectangle(gradientRectangle.X + 1, gradientRectangle.Y, gradientRectangle.Width - 2,
                        gradientRectangle.Height));
            }
        }

        /// <summary>
        /// Null formatting falls back to four significant figures; any type other than
        /// DecimalPlaces is treated as significant figures, with Precision converted to int as the
        /// digit count.
        /// </summary>
        public static string GetDoubleFormatedText(double value, Xml.NumericalFormatting numericalFormatting)
        {
            if (numericalFormatting != null)
            {
                if (numericalFormatting.Type != NumericalFormattingType.DecimalPlaces)
                {
                    return DoubleFormattingTypes.SignificantFigures(value, (int)numericalFormatting.Precision, MarkLevel.Floating);
                }

                return DoubleFormattingTypes.DecimalPlaces(value, (int)numericalFormatting.Precision, MarkLevel.Floating);
            }

            return DoubleFormattingTypes.SignificantFigures(value, 4, MarkLevel.Floating);
        }
    }
}
