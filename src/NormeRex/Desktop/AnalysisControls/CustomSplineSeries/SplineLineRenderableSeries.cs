using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Drawing.Common;

namespace NormeRex.Desktop.AnalysisControls.CustomSplineSeries
{
    /// <summary>
    /// A line series drawn as a smoothed curve: with IsSplineEnabled each segment between two points is split into
    /// UpSampleFactor sub-segments of a Catmull-Rom spline through the points; otherwise the points are joined by straight lines.
    /// </summary>
    public class SplineLineRenderableSeries : FastLineRenderableSeries
    {
        public int UpSampleFactor { get; set; } = 10;

        public bool IsSplineEnabled { get; set; } = true;

        protected override void InternalDraw(IRenderContext2D renderContext, IRenderPassData renderPassData)
        {
            if (!IsVisible || DataSeries == null || XAxis == null || YAxis == null || DataSeries.Count < 2)
            {
                return;
            }

            var xCalc = XAxis.GetCurrentCoordinateCalculator();
            var yCalc = YAxis.GetCurrentCoordinateCalculator();
            var points = new List<Point>();
            for (int i = 0; i < DataSeries.Count; i++)
            {
                var x = Convert.ToDouble(DataSeries.XValues[i]);
                var y = Convert.ToDouble(DataSeries.YValues[i]);
                if (double.IsNaN(x) || double.IsNaN(y))
                {
                    continue;
                }

                points.Add(new Point(xCalc.GetCoordinate(x), yCalc.GetCoordinate(y)));
            }

            var curve = IsSplineEnabled ? Interpolate(points, Math.Max(1, UpSampleFactor)) : points;
            using (var pen = renderContext.CreatePen(Stroke, AntiAliasing, StrokeThickness, 1, StrokeDashArray, PenLineCap.Round))
            {
                renderContext.DrawLines(pen, curve);
            }
        }

        internal static List<Point> Interpolate(IList<Point> points, int factor)
        {
            var result = new List<Point>();
            if (points.Count < 3)
            {
                result.AddRange(points);
                return result;
            }

            for (int i = 0; i < points.Count - 1; i++)
            {
                var p0 = points[Math.Max(0, i - 1)];
                var p1 = points[i];
                var p2 = points[i + 1];
                var p3 = points[Math.Min(points.Count - 1, i + 2)];
                for (int step = 0; step < factor; step++)
                {
                    double t = (double)step / factor;
                    double t2 = t * t;
                    double t3 = t2 * t;
                    double x = 0.5 * (2 * p1.X + (-p0.X + p2.X) * t + (2 * p0.X - 5 * p1.X + 4 * p2.X - p3.X) * t2 + (-p0.X + 3 * p1.X - 3 * p2.X + p3.X) * t3);
                    double y = 0.5 * (2 * p1.Y + (-p0.Y + p2.Y) * t + (2 * p0.Y - 5 * p1.Y + 4 * p2.Y - p3.Y) * t2 + (-p0.Y + 3 * p1.Y - 3 * p2.Y + p3.Y) * t3);
                    result.Add(new Point(x, y));
                }
            }

            result.Add(points.Last());
            return result;
        }
    }
}
