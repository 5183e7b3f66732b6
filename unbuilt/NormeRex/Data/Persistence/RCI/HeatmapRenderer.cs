/*
 * Extends the endpoint renderer so that each used position is coloured by its value on a heatmap
 * scale instead of the base colour. It also draws a legend gradient between the scale's minimum
 * and maximum. The scale settings are built in the constructor with auto-scaling and a log
 * function, and are then adjusted against the matrix and layout for this plate.
 */
using System.Drawing;
using NormeRex.Data.HeatmapSettings;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;

namespace NormeRex.Data.Persistence.RCI
{
    public class HeatmapRenderer : EndpointMatrixRenderer
    {
        private readonly HeatmapScaleSettings heatmapSettings;

        public HeatmapRenderer(Matrix1D<double> matrix, Layout.LayoutDetails.Layout layout, int zPlateIndex, Xml.NumericalFormatting numericalFormatting = null)
            :
            base(matrix, layout, zPlateIndex, numericalFormatting)
        {
            heatmapSettings = new HeatmapScaleSettings
            {
                AutoScale = true,
                Minimum = 0,
                Maximum = 0,
                Function = MatrixViewHeatMapScaleFunction.LogOnCallExportAll,
                Type = ScaleType.HeatMap
            };

            // PlateIndex already holds zPlateIndex here because the base constructor set it.
            heatmapSettings.AdjustSettings(matrix, layout, PlateIndex, false);

            PlateIndex = zPlateIndex;
        }

        public HeatmapScaleSettings HeatmapSettings
        {
            get { return heatmapSettings; }
        }

        protected override Color GetColor(int zRow, int zCol)
        {
            Point1D<double> point = GetPoint(zRow, zCol);
            var sample = LayoutDetails.GetSampleAt(ContainerIndex, zRow, zCol);

            // Positions with no point, no value or an unused sample are white; the rest take the
            // scale colour for their value.
            if (point != null && point.HasValue)
            {
                if (sample.IsUsed)
                {
                    return HeatmapSettings.GetTemperature(point.Value);
                }
            }

            return Color.White;
        }

        protected override void DrawLegend(Graphics graphics)
        {
            // Passes the renderer's font and number formatting so the legend labels match the cell
            // text.
            HeatmapScaleRenderer.DrawHeatmapLegend(graphics, HeatmapSettings.Minimum, HeatmapSettings.Maximum, CoreImageWidth / LegendScale, FontName, NumericalFormatting);
        }

        protected override float GetLegendWidth(float coreImageWidth)
        {
            // The legend area is at least 500 wide even for narrow plates.
            return System.Math.Max(coreImageWidth, 500);
        }

        protected override float GetLegendHeight()
        {
            return HeatmapScaleRenderer.LegendHeight;
        }
    }
}
