/*
 * Draws a reference guide for the first point of an ErrorDataSeries. A horizontal segment runs
 * from the minimum of the visible X range to the point, then a vertical segment runs from the
 * point to the minimum of the visible Y range, and a point marker is drawn when one is set. Data
 * values become pixels through the current render pass, with the axes swapped on vertical charts.
 */
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using SciChart.Charting.Model;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Numerics.CoordinateCalculators;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Data.Model;
using SciChart.Drawing.Common;

using RWPoint = System.Windows.Point;

namespace Charting
{
    internal class ReferenceLineSeries : SciChart.Charting.Visuals.RenderableSeries.CustomRenderableSeries
    {
        public ReferenceLineSeries()
            : base()
        { }

        protected override void Draw(SciChart.Drawing.Common.IRenderContext2D renderContext, SciChart.Charting.Visuals.RenderableSeries.IRenderPassData renderPassData)
        {

            base.Draw(renderContext, renderPassData);

            var dataSeries = base.DataSeries as 
                ErrorDataSeries;

            if ((dataSeries == null) || dataSeries.XValues.Count == 0)
            {
                return;
            }   //if we have no data, don't draw anything

            // Only the first point is used; any further points are ignored.
            double xValue = dataSeries.XValues[0];
            double yValue = dataSeries.YValues[0];

            // The pen has no dash pattern and is disposed once both segments are drawn.
            using (IPen2D pen = renderContext.CreatePen(this.Stroke, true, this.StrokeThickness, 1.0, null, System.Windows.Media.PenLineCap.Round))
            {
                renderContext.DrawLine(pen, ToScreenPoint((double)XAxis.VisibleRange.Min, yValue), ToScreenPoint(xValue, yValue));
                renderContext.DrawLine(pen, ToScreenPoint(xValue, yValue), ToScreenPoint(xValue, (double)YAxis.VisibleRange.Min));
            }




            SciChart.Charting.Visuals.PointMarkers.IPointMarker pointMarker = this.GetPointMarker();
            if (pointMarker != null)
            {
                // The marker position comes from the render pass point series, not from
                // dataSeries, and is converted with the same mapping as the lines.
                IPointSeries pointSeries = renderPassData.PointSeries;
                pointMarker.Stroke = pointMarker.Stroke;
                pointMarker.StrokeThickness = pointMarker.StrokeThickness;
                pointMarker.Fill = pointMarker.Fill;
                List<RWPoint> markerPoints = new List<RWPoint>();
                markerPoints.Add(ToScreenPoint(pointSeries.XValues[0], pointSeries.YValues[0]));
                pointMarker.Draw(renderContext, markerPoints);
            }



        }

        /// <summary>
        /// Converts data values to pixels using the calculators of the pass being drawn, so it is
        /// only meaningful during Draw.
        /// </summary>
        private RWPoint ToScreenPoint(double xValue, double yValue)
        {
            double xCoord = CurrentRenderPassData.XCoordinateCalculator.GetCoordinate(xValue);
            double yCoord = CurrentRenderPassData.YCoordinateCalculator.GetCoordinate(yValue);

            if (CurrentRenderPassData.IsVerticalChart)
            {
                // On a vertical chart the X axis runs vertically, so the two computed coordinates
                // trade places.
                Swap(ref xCoord, ref yCoord);
            }

            return new System.Windows.Point(xCoord, yCoord);
        }

        // helper method that swaps two doubles
        private void Swap(ref double first, ref double second)
        {
            double tmp = second;
            second = first;
            first = tmp;
        }
    }
}
