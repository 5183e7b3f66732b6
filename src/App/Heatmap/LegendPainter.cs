/*
 * Draws a single-row legend of sample types, where each entry is an outlined circle filled with
 * the type's colour followed by its name. MeasureLegendWidth repeats the same horizontal spacing
 * as DrawLegend on a scratch bitmap, so a caller can size an image before drawing into it. Both
 * methods depend on LegendItemHeight and CreateLegendFont, so a change to spacing or font has to
 * be made in both places or the measured width and the drawn width drift apart.
 */
using System.Drawing;
using NormeRex.Data.Xml;

namespace App.Heatmap
{
    internal static class LegendPainter
    {
        internal static float MeasureLegendWidth(SampleType[] sampleTypes, string fontName = "Tahoma")
        {
            float positionWidth = 5;
            float margin = 10;

            // With the default height of 45 and a margin of 10, each circle is 25 pixels across,
            // the same size DrawLegend computes from its startY.
            float circleSize = LegendItemHeight - 2 * margin;
            float betweenMargin = 4;

            // The 10x10 bitmap only supplies a Graphics object for measuring text; nothing is
            // drawn on it.
            using (Bitmap bitmap = new Bitmap(10,10))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    using (var font = CreateLegendFont(fontName))
                    {
                        graphics.PageUnit = GraphicsUnit.Pixel;

                        foreach (SampleType sampleType in sampleTypes)
                        {
                            positionWidth += circleSize + betweenMargin;
                            positionWidth += graphics.MeasureString(sampleType.Name, font).Width + betweenMargin;
                        }
                    }
                }
            }

            // The width is a 5-pixel lead plus, for each item, circle + 4 + text width + 4; an
            // empty array gives 5.
            return positionWidth;

        }

        internal static void DrawLegend(Graphics graphics, SampleType[] sampleTypes, string fontName = "Tahoma")
        {
            ColorConverter cc = new ColorConverter();

            float startX = 5;
            float startY = 10;

            float circleSize = LegendItemHeight - 2 * startY;
            float betweenMargin = 4;

            using (Pen pen = new Pen(Color.DimGray))
            {
                foreach (SampleType sampleType in sampleTypes)
                {
                    // The colour string is parsed by ColorConverter, and a null result falls back
                    // to white.
                    var color = cc.ConvertFromString(sampleType.Colour) ?? Color.White;

                    using (var bgBrush = new SolidBrush((Color)color))
                    {
                        graphics.FillEllipse(bgBrush, startX, startY, circleSize, circleSize);
                    }

                    graphics.DrawEllipse(pen, startX, startY, circleSize, circleSize);

                    startX += circleSize + betweenMargin;

                    using (var font = CreateLegendFont(fontName))
                    {
                        using (var brush = new SolidBrush(Color.Black))
                        {
                            graphics.DrawString(sampleType.Name, font, brush, startX, startY);
                            // Advancing past the text places the next circle after this name,
                            // matching the per-item width counted by MeasureLegendWidth.
                            startX += graphics.MeasureString(sampleType.Name, font).Width + betweenMargin;
                        }
                    }

                }
            }

        }

        public static Font CreateLegendFont(string fontName)
        {
            return new Font(fontName, 20f, GraphicsUnit.Pixel);
        }

        /// <summary>
        /// This field is not readonly, so changing it alters the circle size in every later measure
        /// and draw call.
        /// </summary>
        internal static float LegendItemHeight = 45f;
    }
}
