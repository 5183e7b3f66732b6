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

    public abstract class BaseRenderableSeries : ContentControl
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
    using System.Windows.Controls;

    public abstract class AnnotationBase : ContentControl
    {
    }
}
