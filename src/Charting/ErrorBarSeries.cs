/*
 * Draws error bars on top of an ordinary line series. After the base line is rendered, each point
 * of an ErrorDataSeries with a non-zero error gets a bar spanning its value plus and minus that
 * error, with a cap at each end. Type sets the direction: Active gives bars along Y with caps
 * along X, and any other state gives bars along X with caps along Y. In cursor mode the series
 * first rewrites its own data into a two-point line across the visible range. InternalDraw stores
 * the cap size in a field that DrawErrorBar reads, so DrawErrorBar depends on an earlier
 * InternalDraw.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Drawing.Common;
using System.Windows.Media;
using SciChart.Core.Framework;
using SciChart.Charting.Model.ChartData;
using SciChart.Data.Model;
using SciChart.Charting.Model;
using RWPoint = System.Windows.Point;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Numerics.CoordinateCalculators;
using NormeRex.Data;
using System.Linq.Expressions;

namespace Charting
{
    internal class ErrorBarSeries : SciChart.Charting.Visuals.RenderableSeries.FastLineRenderableSeries
    {
        /// <summary>
        /// Cap half-width in data units; it stays 0 until the first InternalDraw sets it.
        /// </summary>
        private double capWidth;
        private ToggleState type;
        private bool isCursor;
        private readonly System.Windows.Media.Color defaultColor = Colors.Blue;

        public ErrorBarSeries()
            : base()
        {
            this.Stroke = defaultColor;
            this.StrokeThickness = 1;
        }

        public ToggleState Type { get => type; set => type = value; }
        public bool IsCursor { get => isCursor; set => isCursor = value; }

        protected override void InternalDraw(SciChart.Drawing.Common.IRenderContext2D renderContext, SciChart.Charting.Visuals.RenderableSeries.IRenderPassData renderPassData)
        {
            base.InternalDraw(renderContext, renderPassData);

            var errorSeries = DataSeries as 
                ErrorDataSeries;

            if(errorSeries == null)
            {
                return;
            }
            // Cursor mode replaces the data on each draw with two points. Active keeps the first X
            // and spans the visible Y range, giving a vertical line; otherwise it keeps the first
            // Y and spans the visible X range. The first point must exist, because its value is
            // read before Clear.
            if(this.IsCursor == true)
            {
                if(this.Type == ToggleState.Active)
                {
                    double cursorX = errorSeries.XValues[0];

                    DataSeries.Clear();
                    ((ErrorDataSeries)DataSeries).Append(cursorX, (double)YAxis.VisibleRange.Min);

                    ((ErrorDataSeries)DataSeries).Append(cursorX, (double)YAxis.VisibleRange.Max);
                }
                else
                {
                    double cursorY = errorSeries.YValues[0];

                    DataSeries.Clear();

                    ((ErrorDataSeries)DataSeries).Append((double)XAxis.VisibleRange.Min, cursorY);

                    ((ErrorDataSeries)DataSeries).Append((double)XAxis.VisibleRange.Max, cursorY);

                }
                // Duplicates the first error so the two cursor points both have an entry; Errors
                // is only extended until it matches the point count.
                double firstError = ((ErrorDataSeries)DataSeries).Errors[0];
                if (((ErrorDataSeries)DataSeries).Errors.Count < DataSeries.Count)
                    ((ErrorDataSeries)DataSeries).Errors.Add(firstError);

            }
            // Errors is copied after the cursor rewrite so it matches the current points. It must
            // hold at least as many entries as the series has points, because the loop indexes it
            // by point position.
            List<double> errors = errorSeries.Errors.ToList();

            System.Collections.Generic.IEnumerable<double> nonZeroErrors = errors.Where(error => Math.Abs(error) > Double.Epsilon);

            IRange dataRange = (Type == ToggleState.Active) ? XAxis.DataRange : YAxis.DataRange;
            // Cap half-width is 1% of the data span of the axis the caps run along, so a range of
            // 0 to 200 gives caps 2 units either side. Without a defined range the smallest
            // non-zero error is used, or 0 if every error is zero.
            if (dataRange.IsDefined)
            {
                capWidth = (double)dataRange.Diff / 100;
            }
            else
            {
                capWidth = nonZeroErrors.DefaultIfEmpty(0).Min();
            }

            ICoordinateCalculator<double> xCalculator = XAxis.GetCurrentCoordinateCalculator();
            ICoordinateCalculator<double> yCalculator = YAxis.GetCurrentCoordinateCalculator();


            // Example with Active, point (5, 10) and error 2: upper is (5, 12) and lower is (5,
            // 8). A negative error only swaps which end is upper.
            for (int i = 0; i < errorSeries.Count; i++)
            {
                var center = new RWPoint(errorSeries.XValues[i], errorSeries.YValues[i]);
                // Errors within Double.Epsilon of zero draw nothing, which matches the filter used
                // for the cap-width fallback.
                if (Math.Abs(errors[i]) < Double.Epsilon)
                    continue;

                var upper = (Type == ToggleState.Active) ? new RWPoint(center.X, center.Y + errors[i]) : new RWPoint(center.X + errors[i], center.Y);

                var lower = (Type == ToggleState.Active) ? new RWPoint(center.X, center.Y - errors[i]) : new RWPoint(center.X - errors[i], center.Y);

                DrawErrorBar(renderContext, upper, lower, xCalculator, yCalculator);

            }
        }





        /// <summary>
        /// Builds the caps and the bar in data units and converts each endpoint to pixels only when
        /// drawing, so caps scale with the axes. With capWidth 2 and top (5, 12) in Active mode,
        /// the top cap runs from (3, 12) to (7, 12).
        /// </summary>
        public void DrawErrorBar(SciChart.Drawing.Common.IRenderContext2D renderContext, System.Windows.Point top, System.Windows.Point bottom, ICoordinateCalculator<double> xCalculator, ICoordinateCalculator<double> yCalculator)
        {
            var topCapStart = (Type == ToggleState.Active) ? new System.Windows.Point(top.X - capWidth, top.Y) : new System.Windows.Point(top.X, top.Y - capWidth);

            var topCapEnd = (Type == ToggleState.Active) ? new System.Windows.Point(top.X + capWidth, top.Y) : new System.Windows.Point(top.X, top.Y + capWidth);


            SciChart.Drawing.Common.IPen2D pen = renderContext.CreatePen(this.Stroke, true, this.StrokeThickness, 1.0, this.StrokeDashArray, System.Windows.Media.PenLineCap.Round);

            renderContext.DrawLine(pen, ToCoordinates(topCapStart, xCalculator, yCalculator), 
                ToCoordinates(topCapEnd, xCalculator, yCalculator));

            System.Windows.Point bottomCapStart = (Type == ToggleState.Active) ? new System.Windows.Point(bottom.X - capWidth, bottom.Y) : new System.Windows.Point(bottom.X, bottom.Y - capWidth);

            System.Windows.Point bottomCapEnd = (Type == ToggleState.Active) ? new System.Windows.Point(bottom.X + capWidth, bottom.Y) : new System.Windows.Point(bottom.X, bottom.Y + capWidth);

            renderContext.DrawLine(pen, ToCoordinates(bottomCapStart, xCalculator, yCalculator), 
                ToCoordinates(bottomCapEnd, xCalculator, yCalculator));

            // The main bar joins the two cap centres; all three lines share one pen built from the
            // series stroke settings.
            renderContext.DrawLine(pen, ToCoordinates(top, xCalculator, yCalculator), 
                ToCoordinates(bottom, xCalculator, yCalculator));
        }

        /// <summary>
        /// Maps a data-space point to pixel coordinates with the calculators captured for this
        /// draw.
        /// </summary>
        private System.Windows.Point ToCoordinates(System.Windows.Point dataPoint, ICoordinateCalculator<double> xCalculator, ICoordinateCalculator<double> yCalculator)
        {
            return new System.Windows.Point(xCalculator.GetCoordinate(dataPoint.X), yCalculator.GetCoordinate(dataPoint.Y));
        }

    }
}
