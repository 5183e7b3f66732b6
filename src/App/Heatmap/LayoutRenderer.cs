/*
 * Draws each cell of a Layout as a centred label with the sample's factor text beneath it,
 * formatted as a ratio. PrepareRenderSettings rejects any other kind of layout details. Cell
 * drawing and GetMinimumPositionCount use the same factor formatting, so the text length used for
 * sizing matches the text that is drawn.
 */
using System;
using System.Drawing;
using System.Linq;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.LayoutRendering.Renderers;
using NormeRex.PlugIns.LayoutRendering;

namespace App.Heatmap
{
    internal class LayoutRenderer : RendererBase
    {
        #region Methods

        /// <summary>
        /// Throws ArgumentException for any details other than a Layout, such as a RackLayout;
        /// GetLayout would return null for those.
        /// </summary>
        protected override void PrepareRenderSettings(RenderSettings renderSettings)
        {
            if (!(renderSettings.LayoutDetails is NormeRex.Data.Layout.LayoutDetails.Layout))
            {
                throw new ArgumentException("LayoutDetails");
            }
        }

        protected override void DrawCellContent(
            LayoutMetrics metrics, RenderSettings renderSettings, Graphics graphics, RectangleF cellRect, 
            int rowIndex, int columnIndex, Font renderFont, Font renderFont2)
        {
            // Both indices are reduced by one before lookup, so drawing cell (1,1) reads the label
            // and sample at (0,0).
            var renderText1 = this.GetCellLabel(renderSettings, rowIndex - 1, columnIndex - 1);
            var renderText2 = this.GetSampleFactorText(renderSettings, rowIndex - 1, columnIndex - 1);

            var oRenderTextSize = graphics.MeasureString(renderText1, renderFont);
            var oRenderText2Size = graphics.MeasureString(renderText2, renderFont2);

            var xMove = (metrics.PositionSize - oRenderTextSize.Width) / 2;
            // Label and factor are centred as one stacked block: with PositionSize 70, label
            // height 14 and factor height 12, the block starts at (70 - 26) / 2 = 22.
            var yMove = (metrics.PositionSize - (oRenderTextSize.Height + oRenderText2Size.Height)) / 2;
            var x2Move = (metrics.PositionSize - oRenderText2Size.Width) / 2;
            // The factor line starts at a fixed fraction of the cell rather than directly below
            // the label: 70 / 1.75 = 40, a little below the label's bottom at 22 + 14 = 36.
            var y2Move = metrics.PositionSize / 1.75f;

            // DRAW Content
            using (var textBrush = new SolidBrush(Color.Black))
            {
                graphics.DrawString(renderText1, renderFont, textBrush, new PointF(cellRect.Left + xMove, cellRect.Top + yMove));
                graphics.DrawString(renderText2, renderFont2, textBrush, new PointF(cellRect.Left + x2Move, cellRect.Top + y2Move));
            }
        }

        protected override bool HasSampleAt(RenderSettings renderSettings, int pRow, int pColumn)
        {
            // Reports no sample at any cell, whatever the layout holds.
            return false;
        }

        protected override int GetMinimumPositionCount(RenderSettings renderSettings, int minimumCount = 0)
        {
            var oContainers = this.GetLayout(renderSettings).Containers;

            // Takes the longest drawn factor text over every position of every container.
            // Positions without a factor count as 0, and minimumCount is returned only when there
            // are no positions at all. With Ratio display and factors 4 and 25, the result is 4,
            // the length of "1:25".
            return oContainers.SelectMany(pContainer => pContainer.Positions).Select(pOContainerPosInfo =>
            {
                if (!pOContainerPosInfo.FactorSpecified)
                {
                    return 0;
                }

                // The factor is counted as it is drawn, with its "1:" prefix and any brackets.
                return this.GetSampleFactorText(pOContainerPosInfo, renderSettings.Style.FactorDisplay).Length;
            }).DefaultIfEmpty(minimumCount).Max();
        }

        /// <summary>
        /// Gets the factor text of the sample at the given position.
        /// </summary>
        /// <returns>Factor text.</returns>
        /// <param name="renderSettings">RenderSettings.</param>
        /// <param name="pRow">Row index.</param>
        /// <param name="pColumn">Column index.</param>
        protected virtual string GetSampleFactorText(RenderSettings renderSettings, int pRow, int pColumn)
        {
            // Looks the sample up in the container selected by renderSettings.ContainerIndex.
            var oSampleInfo = this.GetLayout(renderSettings).GetSampleAt(renderSettings.ContainerIndex, pRow, pColumn);

            return this.GetSampleFactorText(oSampleInfo, renderSettings.Style.FactorDisplay);
        }

        /// <summary>
        /// Gets the factor text of the sample.
        /// </summary>
        /// <returns>Factor text.</returns>
        /// <param name="sampleInfo">SampleInfo.</param>
        /// <param name="factorDisplay">FactorDisplay.</param>
        private string GetSampleFactorText(SampleInfo sampleInfo, FactorDisplay factorDisplay)
        {
            var renderText2 = string.Empty;

            if (!sampleInfo.FactorSpecified)
            {
                return renderText2;
            }

            // Any display value not listed here leaves the text empty. A Factor of 25 gives
            // "(1:25)" for BracketedRatio and "1:25" for Ratio.
            switch (factorDisplay)
            {
                case FactorDisplay.BracketedRatio:
                    renderText2 = string.Format("(1:{0})", sampleInfo.Factor);
                    break;
                case FactorDisplay.Ratio:
                    renderText2 = string.Format("1:{0}", sampleInfo.Factor);
                    break;
                case FactorDisplay.None:
                    renderText2 = string.Empty;
                    break;
            }

            return renderText2;
        }

        protected Layout GetLayout(RenderSettings renderSettings)
        {
            return renderSettings.LayoutDetails as Layout;
        }

        #endregion
    }
}
