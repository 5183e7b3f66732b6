// Stand-in for SciChart's series, annotations, legend, point markers, render surfaces and zoom modifiers used by our
// chart control AnalysisControl (not served): plain WPF controls with the members our code uses; nothing is drawn.
namespace SciChart.Charting.Visuals.RenderableSeries
{
    using SciChart.Charting.Model.DataSeries;
    using SciChart.Charting.Visuals.Axes;
    using SciChart.Charting.Visuals.PointMarkers;

    public interface IRenderableSeries
    {
        IDataSeries DataSeries { get; set; }

        IAxis XAxis { get; set; }

        IAxis YAxis { get; set; }

        bool IsVisible { get; set; }

        IPointMarker PointMarker { get; set; }

        bool ContainsMarkers { get; }
    }

    /// <summary>A line series (the stand-in draws nothing of its own).</summary>
    public class FastLineRenderableSeries : CustomRenderableSeries
    {
    }
}

namespace SciChart.Charting.Visuals.Annotations
{
    using System.Collections.ObjectModel;

    public interface IAnnotation
    {
    }

    public class AnnotationCollection : ObservableCollection<IAnnotation>
    {
    }

    public class CustomAnnotation : AnnotationBase
    {
    }

    public class TextAnnotation : AnnotationBase
    {
        public string Text { get; set; }
    }

    public enum AnnotationCoordinateMode
    {
        Absolute,
        Relative,
        RelativeX,
        RelativeY
    }

    public enum AnnotationCanvas
    {
        AboveChart,
        BelowChart,
        YAxis,
        XAxis
    }

    public enum VerticalAnchorPoint
    {
        Top,
        Center,
        Bottom
    }

    public enum HorizontalAnchorPoint
    {
        Left,
        Center,
        Right
    }

    /// <summary>The canvas annotations sit on in the surface's template (the stand-in has no template).</summary>
    public class AnnotationSurface : System.Windows.Controls.Canvas
    {
    }
}

namespace SciChart.Charting.ChartModifiers
{
    public enum LegendPlacement
    {
        Top,
        Bottom,
        Left,
        Right,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        Inside
    }

    public class LegendModifier : ChartModifierBase
    {
        public LegendPlacement LegendPlacement { get; set; }

        public System.Windows.Controls.Orientation Orientation { get; set; }

        public bool ShowLegend { get; set; }
    }

    /// <summary>A group of modifiers the surface hands its mouse events to, in order.</summary>
    public class ModifierGroup : ChartModifierBase
    {
        public System.Collections.ObjectModel.ObservableCollection<ChartModifierBase> ChildModifiers { get; } = new System.Collections.ObjectModel.ObservableCollection<ChartModifierBase>();
    }

    public class RubberBandXyZoomModifier : ChartModifierBase
    {
        public double MinDragSensitivity { get; set; }
    }
}

namespace SciChart.Charting.Visuals.PointMarkers
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using SciChart.Drawing.Common;

    public abstract class BasePointMarker : ContentControl, IPointMarker
    {
        public Color Stroke { get; set; }

        public double StrokeThickness { get; set; }

        public Color Fill { get; set; }

        public abstract void Draw(IRenderContext2D context, IEnumerable<Point> centers);
    }
}

namespace SciChart.Charting.Visuals
{
    using System.Windows;

    /// <summary>What a hit test of a series at a mouse point found.</summary>
    public struct HitTestInfo
    {
        public bool IsHit { get; set; }

        public Point HitTestPoint { get; set; }

        public int DataSeriesIndex { get; set; }
    }
}

namespace SciChart.Drawing.Common
{
    using System;
    using System.Windows.Controls;

    public interface ISprite2D : IDisposable
    {
    }

    public interface IRenderSurface2D
    {
        double ActualWidth { get; }

        double ActualHeight { get; }
    }

    public class RenderedEventArgs : EventArgs
    {
    }

    /// <summary>The surface a chart renders on (the stand-in renders nothing, and raises Rendered never).</summary>
    public abstract class RenderSurfaceBase : ContentControl, IRenderSurface2D
    {
        public event EventHandler<RenderedEventArgs> Rendered;

        public virtual void Clear()
        {
        }

        protected void OnRendered()
        {
            Rendered?.Invoke(this, new RenderedEventArgs());
        }
    }
}

namespace SciChart.Drawing.HighQualityRasterizer
{
    public class HighQualityRenderSurface : SciChart.Drawing.Common.RenderSurfaceBase
    {
    }
}

namespace SciChart.Drawing.HighSpeedRasterizer
{
    public class HighSpeedRenderSurface : SciChart.Drawing.Common.RenderSurfaceBase
    {
    }
}

namespace SciChart.Drawing.XamlRasterizer
{
    public class XamlRenderSurface : SciChart.Drawing.Common.RenderSurfaceBase
    {
    }
}
