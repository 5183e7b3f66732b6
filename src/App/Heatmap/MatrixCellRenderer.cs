/*
 * Renders a matrix layout in which each cell shows the formatted value of the first point at that
 * position. An orange cross marks flagged points, and positions without points get a white
 * background. The class overrides LayoutRenderer hooks. The cell drawing hooks subtract one from
 * the column indexes they receive, and GetPointAt then turns the pair into a row-major index,
 * outer * Width + inner. The text size is taken from the longest formatted value in the whole
 * matrix, so all cells use one font size. PrepareRenderSettings rejects a missing Matrix, so the
 * later hooks can dereference it.
 */
using System;
using System.Drawing;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Helpers;
using NormeRex.Data.Layout;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.LayoutRendering.Renderers;
using NormeRex.PlugIns.LayoutRendering;
using NumericalFormatting = NormeRex.Data.Xml.NumericalFormatting;

namespace App.Heatmap
{
    internal class MatrixCellRenderer : LayoutRenderer
    {
        /// <summary>
        /// Passed as the minimum text length to GetMinimumPositionCount, so the sizing text is at
        /// least one character long.
        /// </summary>
        private const int FixedPrecision = 1;

        protected override void PrepareRenderSettings(RenderSettings renderSettings)
        {
            // The check runs before base preparation, so no rendering starts without a matrix.
            if (renderSettings.Matrix == null)
            {
                throw new ArgumentNullException("Matrix");
            }

            base.PrepareRenderSettings(renderSettings);
        }

        protected override void DrawCellContent(RendererBase.LayoutMetrics dimensionDetails, RenderSettings renderSettings, Graphics graphics,RectangleF boundingBox,
            int outerColumnIndex, int innerColumnIndex, Font valueFont, Font additionalInformationFont)
        {
            // The size is recomputed on every cell from the whole matrix, so every cell ends up
            // with the same font size.
            float maxFontSize = CalculateFontSizeForMaximumTextLength(renderSettings, graphics, dimensionDetails.PositionSize);

            using (Font scaledFont = new Font(renderSettings.Style.FontName, maxFontSize, FontStyle.Regular, GraphicsUnit.Pixel))
            {
                string text = GetSampleFactorText(renderSettings, outerColumnIndex - 1, innerColumnIndex - 1);

                using (StringFormat sf = new StringFormat())
                {
                    sf.Alignment = StringAlignment.Center;
                    sf.LineAlignment = StringAlignment.Center;

                    using (var brush = new SolidBrush(Color.Black))
                    {
                        // The text is centred both ways in the cell; unused positions give empty
                        // text and so draw nothing visible.
                        graphics.DrawString(text, scaledFont, brush, boundingBox, sf);
                    }
                }
            }
        }

        protected override void DrawCellOverlay(RendererBase.LayoutMetrics dimensionDetails, RenderSettings renderSettings, Graphics graphics,RectangleF boundingBox,int outerColumnIndex,
            int innerColumnIndex)
        {
            var point = GetPointAt(renderSettings,outerColumnIndex - 1, innerColumnIndex - 1);

            // Only a point that exists and is flagged gets the overlay.
            if (point == null || !point.IsFlagged)
            {
                return;
            }

            using (Pen orange = new Pen(Color.DarkOrange, 4))
            {
                // Two diagonals, each inset 2 pixels from the corners, form an X across the cell.
                graphics.DrawLine(orange, boundingBox.Left + 2, boundingBox.Top + 2, boundingBox.Left + boundingBox.Width - 2, boundingBox.Top + boundingBox.Height - 2);
                graphics.DrawLine(orange, boundingBox.Left + boundingBox.Width - 2, boundingBox.Top + 2, boundingBox.Left + 2, boundingBox.Top + boundingBox.Height - 2);
            }
        }

        protected override string GetCellLabel(RenderSettings renderSettings, int outerColumnIndex, int innerColumnIndex)
        {
            return string.Empty;
        }

        protected override string GetSampleFactorText(RenderSettings renderSettings, int outerColumnIndex, int innerColumnIndex)
        {
            PointBase point = GetPointAt(renderSettings, outerColumnIndex, innerColumnIndex);

            if (point == null)
            {
                return string.Empty;
            }

            return GetValueText(point, renderSettings.Style.NumericalFormatting);
        }

        protected override int GetMinimumPositionCount(RenderSettings renderSettings, int maxLength = 0)
        {
            // Returns the length of the longest value text among positions that have points, and
            // never less than maxLength. Only the first point of each position counts. For
            // example, texts "12.35" and "7" with maxLength 1 give 5. If no position has points,
            // DefaultIfEmpty yields maxLength.
            return Math.Max(renderSettings.Matrix.AsEnumerable()
                .Where(p => p.HasPoints)
                .Select(p => GetValueText(p.AsEnumerable().FirstOrDefault(), renderSettings.Style.NumericalFormatting).Length)
                .DefaultIfEmpty(maxLength).Max(), maxLength);
        }

        protected override int GetMaxPositionCount(RenderSettings renderSettings)
        {
            return 0;
        }

        protected override Color GetCellColor(RenderSettings renderSettings, int outerColumnIndex, int innerColumnIndex)
        {
            var color = base.GetCellColor(renderSettings, outerColumnIndex, innerColumnIndex);

            // Row-major index: with Width 12, outer 1 and inner 3 the index is 15.
            int index = renderSettings.LayoutDetails.Width * outerColumnIndex + innerColumnIndex;

            // A missing matrix or an index past NumPositions falls through to white.
            if (renderSettings.Matrix != null && renderSettings.Matrix.NumPositions > index)
            {
                if (renderSettings.Matrix[index].HasPoints)
                {
                    return color;
                }
            }
            

            return Color.White;
        }

        protected PointBase GetPointAt(RenderSettings renderSettings, int outerColumnIndex, int innerColumnIndex)
        {
            int index = outerColumnIndex * renderSettings.LayoutDetails.Width + innerColumnIndex;

            // A position whose sample is not marked used returns null even if the matrix holds
            // data there.
            if (renderSettings.LayoutDetails.GetSampleAt(renderSettings.ContainerIndex, outerColumnIndex, innerColumnIndex).IsUsed)
            {
                return renderSettings.Matrix[index].AsEnumerable().FirstOrDefault();
            }

            return null;
        }

        protected string FormatValue(double value, NumericalFormatting formatting)
        {
            if (formatting != null)
            {
                // Any formatting type other than DecimalPlaces is treated as significant figures.
                if (formatting.Type != NumericalFormattingType.DecimalPlaces)
                {
                    return DoubleFormattingTypes.SignificantFigures(value, formatting.Precision, CultureHolder.Culture);
                }

                return DoubleFormattingTypes.DecimalPlaces(value, formatting.Precision, CultureHolder.Culture);
            }

            // Without formatting settings, values get 4 significant figures.
            return DoubleFormattingTypes.SignificantFigures(value, 4, CultureHolder.Culture);
        }

        private string GetValueText(PointBase point, NumericalFormatting formatting)
        {
            string valueText = string.Empty;

            if (point != null)
            {
                // Null points and points without a value both produce empty text.
                if (point.HasValue)
                {
                    var intensity = point.GetValue<double>();
                    valueText = FormatValue(intensity, formatting);
                }
            }

            return valueText;
        }

        private float CalculateFontSizeForMaximumTextLength(RenderSettings renderSettings, Graphics graphics, float cellWidth)
        {
            int maxLength = GetMinimumPositionCount(renderSettings, FixedPrecision);
            // A run of '0' characters as long as the longest value gives a width to fit against
            // the cell.
            string text = new string('0', maxLength);
            float fontSize = 1.0f;

            Font font = new Font(renderSettings.Style.FontName, fontSize, FontStyle.Regular, GraphicsUnit.Pixel);

            // The size grows in 0.5-pixel steps until the text is at least as wide as the cell.
            // For example, if 6.0 fits but 6.5 does not, the loop stops at 6.5.
            while (graphics.MeasureString(text, font).Width < cellWidth)
            {
                font.Dispose();
                fontSize += 0.5f;
                font = new Font(renderSettings.Style.FontName, fontSize, FontStyle.Regular, GraphicsUnit.Pixel);
            }

            font.Dispose();

            // Returns the last size that measured narrower than the cell. If size 1 is already too
            // wide, the result is 0.5.
            return fontSize - 0.5f;
        }
    }
}
