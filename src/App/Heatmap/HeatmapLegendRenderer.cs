using NormeRex.Data.Helpers;
using NormeRex.Data.Layout;
using NormeRex.LayoutRendering.Renderers;
using NormeRex.PlugIns.LayoutRendering;
using System;
using System.Drawing;

namespace App.Heatmap
{
    /// <summary>
    ///     Renders each job's container with a heatmap on the plate for that run.
    /// </summary>
    /// <remarks>
    ///     Uses well points to determine color of each well and renders a gradient
    ///     legend below the image.
    /// </remarks>
    internal class HeatmapLegendRenderer : MatrixCellRenderer
    {
        private const float LegendHeight = 50f;

        public HeatmapLegendRenderer()
            : base()
        {
        }

        /// <summary>
        ///     Determines known color fill for a well location. Return White (no data).
        /// </summary>
        /// <param name="settings"><see cref="RenderSettings"/> for the rendering.</param>
        /// <param name="runAssayIndex">Index of the assay to get well points for.</param>
        /// <param name="wellIndex">Well point array index to get.</param>
        /// <returns>Color for the well filling; default is white.</returns>
        protected override Color GetCellColor(RenderSettings settings, int runAssayIndex, int wellIndex)
        {
            var point = this.GetPointAt(settings, runAssayIndex, wellIndex);
            var sample = this.GetLayout(settings).GetSampleAt(settings.ContainerIndex, runAssayIndex, wellIndex);

            // A null point, a point without a value, or an unused sample all leave the well white,
            // so only used wells with data get a heat colour.
            if ((point != null) && point.HasValue && sample.IsUsed)
            {
                return settings.HeatmapSettings.GetTemperature(point.GetValue<double>());
            }

            return Color.White;
        }

        /// <summary>
        ///     Renders the legend at the bottom of the image.
        /// </summary>
        /// <param name="args">Renderer arguments for this image.</param>
        /// <param name="settings">Rendering settings for this job.</param>
        /// <param name="g">Graphic reference for the image.</param>
        protected override void DrawLegend(RendererBase.LayoutMetrics args, RenderSettings settings, Graphics g)
        {
            // The legend is drawn in legend coordinates, so the scaled image width is divided back
            // by LegendScale before the labels are placed.
            float width = args.CoreImageWidth / args.LegendScale;

            // Draw legend.
            float offset = 5f;
            // With LegendHeight 50 and a top of 10, the gradient gets 50 - 2 * 10 = 30 pixels of
            // height, centred in the legend band.
            float legendTop = 10f;
            using (var font = LegendPainter.CreateLegendFont(settings.Style.FontName))
            using (var blackBrush = new SolidBrush(Color.Black))
            {
                var min = FormatValue(settings.HeatmapSettings.Minimum, settings.Style.NumericalFormatting);
                var max = FormatValue(settings.HeatmapSettings.Maximum, settings.Style.NumericalFormatting);
                float minStringWidth = g.MeasureString(min, font).Width;
                float maxStringWidth = g.MeasureString(max, font).Width;

                g.DrawString(min, font, blackBrush, offset, legendTop + 2);
                // The maximum label is right-aligned to the legend width, keeping the same 5 pixel
                // offset as the minimum label on the left.
                g.DrawString(max, font, blackBrush, width - maxStringWidth - offset, legendTop + 2);

                // Draw gradient.
                var gradientRect = new Rectangle((int)(offset + minStringWidth + 5), (int)legendTop, (int)(width - (2 * offset) - minStringWidth - maxStringWidth - 10), (int)(LegendHeight - (2 * legendTop)));
                // The gradient sits between the two labels with 5 pixels of gap on each side. For
                // example, width 500 with labels 30 and 40 wide gives 500 - 10 - 30 - 40 - 10 =
                // 410. InterpolationColors replaces the two start and end colours, giving green at
                // 0, yellow at 0.5 and red at 1.
                var linear = new System.Drawing.Drawing2D.LinearGradientBrush(gradientRect, Color.AliceBlue, Color.Aqua, System.Drawing.Drawing2D.LinearGradientMode.Horizontal)
                {
                    InterpolationColors = new System.Drawing.Drawing2D.ColorBlend(3)
                    {
                        Colors = new Color[] { Color.Green, Color.Yellow, Color.Red },
                        Positions = new float[] { 0f, 0.5f, 1f },
                    },
                };
                // The fill is inset one pixel on each side, and the border below uses the same
                // rectangle so that it frames the fill exactly.
                g.FillRectangle(linear, new Rectangle(gradientRect.X + 1, gradientRect.Y, gradientRect.Width - 2, gradientRect.Height));

                using (var borderPen = new Pen(Color.Black))
                {
                    g.DrawRectangle(borderPen, new Rectangle(gradientRect.X + 1, gradientRect.Y, gradientRect.Width - 2, gradientRect.Height));
                }
            }
        }

        /// <summary>
        ///     Queries the width of the legend. Anything less than 500 returns 500.
        /// </summary>
        /// <param name="settings">Rendering settings for this job.</param>
        /// <param name="imageSize">Starting image size in pixels.</param>
        /// <returns>Width of the legend in pixels.</returns>
        protected override float GetLegendWidth(RenderSettings settings, float imageSize)
        {
            // A floor of 500 keeps room for both labels and a usable gradient on small images.
            return Math.Max(imageSize, 500f);
        }

        /// <summary>
        ///     Queries the amount of height to add for the legend at the bottom of the image.
        /// </summary>
        /// <param name="isCompleteOnly">Not used by this renderer.</param>
        /// <returns>Height, in pixels, of the legend.</returns>
        protected override float GetLegendPadding(bool isCompleteOnly)
        {
            // This is a fixed band height whatever the value of isCompleteOnly.
            return LegendHeight;
        }
    }
}
