// Stand-in for SciChart's renderable series (SciChart.Charting.Visuals.RenderableSeries, .Annotations, .PointMarkers;
// not served): plain WPF content controls holding the data series, axes and look our code sets; they draw nothing of
// their own.
namespace SciChart.Charting.Visuals.PointMarkers
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media;
    using SciChart.Drawing.Common;

    public interface IPointMarker
    {
        Color Stroke { get; set; }

        double StrokeThickness { get; set; }

        Color Fill { get; set; }

        double Height { get; set; }

        void Draw(IRenderContext2D context, IEnumerable<Point> centers);
    }
}

namespace SciChart.Charting.Visuals.RenderableSeries
{
    using System.Windows.Controls;
    using System.Windows.Media;
    using SciChart.Charting.Model;
    using SciChart.Charting.Model.DataSeries;
    using SciChart.Charting.Numerics.CoordinateCalculators;
    using SciChart.Charting.Visuals.Axes;
    using SciChart.Charting.Visuals.PointMarkers;
    using SciChart.Drawing.Common;

    public interface IRenderPassData
    {
        IPointSeries PointSeries { get; }

        ICoordinateCalculator<double> XCoordinateCalculator { get; }

        ICoordinateCalculator<double> YCoordinateCalculator { get; }

        bool IsVerticalChart { get; }
    }

    public abstract class BaseRenderableSeries : ContentControl, IRenderableSeries
    {
        public IDataSeries DataSeries { get; set; }

        public IAxis XAxis { get; set; }

        public IAxis YAxis { get; set; }

        public Color Stroke { get; set; }

        public int StrokeThickness { get; set; }

        public IPointMarker PointMarker { get; set; }

        /// <summary>Whether the series is shown (SciChart's own, hiding the element's read-only one).</summary>
        public new bool IsVisible { get; set; } = true;

        public IRenderPassData CurrentRenderPassData { get; protected set; }

        public IPointMarker GetPointMarker()
        {
            return PointMarker;
        }

        public bool AntiAliasing { get; set; }

        public double[] StrokeDashArray { get; set; }

        public bool IsSelected { get; set; }

        /// <summary>The surface the series is shown on (set when the surface takes the series; null before).</summary>
        public SciChart.Charting.Visuals.ISciChartSurface ParentSurface { get; set; }

        public SciChart.Charting.Visuals.ISciChartSurface GetParentSurface()
        {
            return ParentSurface;
        }

        protected virtual void InternalDraw(IRenderContext2D renderContext, IRenderPassData renderPassData)
        {
        }

        protected void OnInvalidateParentSurface()
        {
        }

        /// <summary>Whether the series draws point markers (it has one).</summary>
        public bool ContainsMarkers => PointMarker != null;

        /// <summary>
        /// The nearest data point to a pixel point: hit when it lies within the radius (half the marker's size, at
        /// least 5 pixels) of that point.
        /// </summary>
        public virtual HitTestInfo HitTest(System.Windows.Point rawPoint, double hitTestRadius = 0, bool interpolate = false)
        {
            var result = new HitTestInfo { DataSeriesIndex = -1 };
            if (DataSeries == null || XAxis == null || YAxis == null)
            {
                return result;
            }

            var radius = hitTestRadius > 0 ? hitTestRadius : System.Math.Max(5, (PointMarker as System.Windows.FrameworkElement)?.Height / 2 ?? 0);
            var xCalc = XAxis.GetCurrentCoordinateCalculator();
            var yCalc = YAxis.GetCurrentCoordinateCalculator();
            var best = double.MaxValue;
            for (int i = 0; i < DataSeries.Count; i++)
            {
                var point = new System.Windows.Point(
                    xCalc.GetCoordinate(System.Convert.ToDouble(DataSeries.XValues[i])),
                    yCalc.GetCoordinate(System.Convert.ToDouble(DataSeries.YValues[i])));
                var distance = (point - rawPoint).Length;
                if (distance < best)
                {
                    best = distance;
                    result.DataSeriesIndex = i;
                    result.HitTestPoint = point;
                    result.IsHit = distance <= radius;
                }
            }

            if (interpolate && !result.IsHit)
            {
                // Between points: a hit when the pixel point lies within the radius of the line joining two neighbours.
                for (int i = 1; i < DataSeries.Count; i++)
                {
                    var a = new System.Windows.Point(xCalc.GetCoordinate(System.Convert.ToDouble(DataSeries.XValues[i - 1])), yCalc.GetCoordinate(System.Convert.ToDouble(DataSeries.YValues[i - 1])));
                    var b = new System.Windows.Point(xCalc.GetCoordinate(System.Convert.ToDouble(DataSeries.XValues[i])), yCalc.GetCoordinate(System.Convert.ToDouble(DataSeries.YValues[i])));
                    var segment = b - a;
                    var t = segment.LengthSquared > 0 ? System.Math.Max(0, System.Math.Min(1, ((rawPoint - a) * segment) / segment.LengthSquared)) : 0;
                    if ((rawPoint - (a + segment * t)).Length <= radius)
                    {
                        result.IsHit = true;
                        break;
                    }
                }
            }

            return result;
        }
    }

    public abstract class CustomRenderableSeries : BaseRenderableSeries
    {
        protected virtual void Draw(IRenderContext2D renderContext, IRenderPassData renderPassData)
        {
        }
    }
}

namespace SciChart.Charting.Visuals.Annotations
{
    using System;
    using System.Windows.Controls;

    public abstract class AnnotationBase : ContentControl, IAnnotation
    {
        public IComparable X1 { get; set; }

        public IComparable Y1 { get; set; }

        public bool IsHidden { get; set; }

        public AnnotationCoordinateMode CoordinateMode { get; set; }

        public AnnotationCanvas AnnotationCanvas { get; set; }

        public VerticalAnchorPoint VerticalAnchorPoint { get; set; }

        public HorizontalAnchorPoint HorizontalAnchorPoint { get; set; }

        /// <summary>The surface the annotation is on (set when the surface takes it; null before).</summary>
        public SciChart.Charting.Visuals.ISciChartSurface ParentSurface { get; set; }
    }
}
