/*
 * Draws each cell of a RackLayout with only its label, centred on both axes and with no factor
 * line. PrepareRenderSettings throws for any other kind of layout details. HasSampleAt treats a
 * cell as holding a sample when that rack position is dynamic.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.LayoutRendering.Renderers;
using NormeRex.PlugIns.LayoutRendering;

namespace App.Heatmap
{
    [SuppressMessage("ReSharper", "UnusedMember.Local")]
    internal class RackLayoutRenderer : RendererBase
    {
        #region Methods

        protected override void PrepareRenderSettings(RenderSettings renderSettings)
        {
            if (!(renderSettings.LayoutDetails is RackLayout))
            {
                throw new ArgumentException("LayoutDetails");
            }
        }

        protected override void DrawCellContent(LayoutMetrics metrics, RenderSettings renderSettings, Graphics graphics,
            RectangleF cellRect, int rowIndex, int columnIndex, Font renderFont, Font renderFont2)
        {
            // Indices are reduced by one before the label lookup, so cell (1,1) reads the label at
            // (0,0).
            var renderText1 = this.GetCellLabel(renderSettings, rowIndex - 1, columnIndex - 1);

            var renderText1Size = graphics.MeasureString(renderText1, renderFont);

            var xMove = (metrics.PositionSize - renderText1Size.Width) / 2;
            // A 30-wide, 14-high label in a cell with PositionSize 70 is placed at an offset of
            // (20, 28) from the cell's top-left corner.
            var yMove = (metrics.PositionSize - renderText1Size.Height) / 2;

            // DRAW Content
            using (var textBrush = new SolidBrush(Color.Black))
            {
                graphics.DrawString(renderText1, renderFont, textBrush, new PointF(cellRect.Left + xMove, cellRect.Top + yMove));
            }
        }

        protected override bool HasSampleAt(RenderSettings renderSettings, int pRow, int pColumn)
        {
            // Uses pRow and pColumn as given, without the one-step reduction that DrawCellContent
            // applies.
            return (renderSettings.LayoutDetails as RackLayout).GetSampleAt(pRow, pColumn).IsDynamic;
        }

        #endregion
    }
}
