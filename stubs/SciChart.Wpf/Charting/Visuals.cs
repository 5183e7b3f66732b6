// Stand-in for SciChart's chart surface, axes, series, annotations and modifiers used by our chart control
// AnalysisControl (not served): plain WPF controls and collections with the members our code uses; nothing is drawn.
namespace SciChart.Charting.Visuals
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using SciChart.Charting.Visuals.Annotations;
    using SciChart.Charting.Visuals.Axes;
    using SciChart.Charting.Visuals.RenderableSeries;
    using SciChart.Drawing.Common;

    public class SciChartSurface : Control, ISciChartSurface, IDisposable
    {
        private int suspended;

        public AxisCollection XAxes { get; } = new AxisCollection();

        public AxisCollection YAxes { get; } = new AxisCollection();

        public ObservableCollection<IRenderableSeries> RenderableSeries { get; } = new ObservableCollection<IRenderableSeries>();

        public AnnotationCollection Annotations { get; } = new AnnotationCollection();

        public object ChartTitle { get; set; }

        public IRenderSurface2D RenderSurface { get; set; }

        public object GridLinesPanel { get; set; }

        public bool IsSuspended => suspended > 0;

        public static void SetRuntimeLicenseKey(string key)
        {
        }

        public IDisposable SuspendUpdates()
        {
            suspended++;
            return new Resumer(this);
        }

        public virtual void InvalidateElement()
        {
        }

        public virtual void ZoomExtents()
        {
        }

        public event EventHandler Rendered;

        public SciChart.Charting.ChartModifiers.ChartModifierBase ChartModifier { get; set; }

        public void Dispose()
        {
            RenderableSeries.Clear();
            Annotations.Clear();
        }

        protected void OnRendered()
        {
            Rendered?.Invoke(this, EventArgs.Empty);
        }

        private sealed class Resumer : IDisposable
        {
            private SciChartSurface owner;

            public Resumer(SciChartSurface owner)
            {
                this.owner = owner;
            }

            public void Dispose()
            {
                if (owner != null)
                {
                    owner.suspended--;
                    owner = null;
                }
            }
        }
    }

    /// <summary>The panel of a polar chart in the surface's template (the stand-in has no template).</summary>
    public class PolarPanel : Panel
    {
    }
}

namespace SciChart.Charting.Common.Extensions
{
    using System.Windows;
    using System.Windows.Media;

    public static class DependencyObjectExtensions
    {
        /// <summary>The first visual child of the given type, depth first; null when there is none.</summary>
        public static T FindVisualChild<T>(DependencyObject parent)
            where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found)
                {
                    return found;
                }

                var nested = FindVisualChild<T>(child);
                if (nested != null)
                {
                    return nested;
                }
            }

            return null;
        }
    }
}

namespace SciChart.Charting.Common
{
    /// <summary>The namespace of SciChart's common helpers, which our code imports.</summary>
    public static class CommonNamespace
    {
    }
}

namespace SciChart.Charting.Themes
{
    /// <summary>The namespace of SciChart's themes, which our code imports.</summary>
    public static class ThemesNamespace
    {
    }
}

namespace SciChart.Core.Framework
{
    /// <summary>The namespace of SciChart's framework helpers, which our code imports.</summary>
    public static class FrameworkNamespace
    {
    }
}

namespace SciChart.Charting.Model.ChartData
{
    /// <summary>The namespace of SciChart's chart data, which our code imports.</summary>
    public static class ChartDataNamespace
    {
    }
}

namespace SciChart.Data.Model
{
    using System;

    public class DoubleRange : IRange
    {
        public DoubleRange()
        {
        }

        public DoubleRange(double min, double max)
        {
            Min = min;
            Max = max;
        }

        public double Min { get; set; }

        public double Max { get; set; }

        public double Diff => Max - Min;

        public bool IsDefined => !double.IsNaN(Min) && !double.IsNaN(Max) && Min <= Max;

        IComparable IRange.Min { get => Min; set => Min = Convert.ToDouble(value); }

        IComparable IRange.Max { get => Max; set => Max = Convert.ToDouble(value); }

        IComparable IRange.Diff => Diff;
    }
}

namespace SciChart.Charting.Visuals.Axes
{
    using System;
    using System.Windows.Controls;
    using SciChart.Charting.Numerics.CoordinateCalculators;
    using SciChart.Charting.Visuals.Axes.LabelProviders;
    using SciChart.Data.Model;

    public enum AxisAlignment
    {
        Default,
        Left,
        Right,
        Top,
        Bottom
    }

    public interface IAxisCore
    {
        IComparable GetDataValue(double pixelCoordinate);
    }

    /// <summary>A linear axis: data values map to pixels over the visible range and the axis' size.</summary>
    public class NumericAxis : Control, IAxis, IAxisCore
    {
        private IRange visibleRange = new DoubleRange(0, 10);

        public event EventHandler<VisibleRangeChangedEventArgs> VisibleRangeChanged;

        public IRange VisibleRange
        {
            get => visibleRange;
            set
            {
                var old = visibleRange;
                visibleRange = value;
                VisibleRangeChanged?.Invoke(this, new VisibleRangeChangedEventArgs(old, value));
            }
        }

        public IRange VisibleRangeLimit { get; set; }

        public IRange DataRange { get; set; } = new DoubleRange(double.NaN, double.NaN);

        public ISciChartSurface ParentSurface { get; set; }

        public string AxisTitle { get; set; }

        public bool DrawMinorGridLines { get; set; }

        public bool DrawMinorTicks { get; set; }

        public bool DrawMajorBands { get; set; }

        public string TextFormatting { get; set; }

        public AxisAlignment AxisAlignment { get; set; }

        public NumericLabelProvider LabelProvider { get; set; }

        public bool IsXAxis { get; set; }

        /// <summary>The axis' length in pixels (its actual width or height; 100 before any layout).</summary>
        protected double Length
        {
            get
            {
                var size = IsXAxis ? ActualWidth : ActualHeight;
                return size > 0 ? size : 100;
            }
        }

        /// <summary>The range zoom to extents shows: the data range (the limit when the data range is not defined).</summary>
        public virtual IRange GetMaximumRange()
        {
            return DataRange != null && DataRange.IsDefined ? DataRange : VisibleRangeLimit ?? VisibleRange;
        }

        public void AnimateVisibleRangeTo(IRange range, TimeSpan duration)
        {
            VisibleRange = range;
        }

        public void ZoomBy(double minFraction, double maxFraction)
        {
            var min = Convert.ToDouble(VisibleRange.Min);
            var max = Convert.ToDouble(VisibleRange.Max);
            var diff = max - min;
            VisibleRange = new DoubleRange(min - diff * minFraction, max + diff * maxFraction);
        }

        public ICoordinateCalculator<double> GetCurrentCoordinateCalculator()
        {
            return new AxisCoordinateCalculator(this);
        }

        public double GetCoordinate(IComparable value)
        {
            return ToCoordinate(Convert.ToDouble(value));
        }

        public IComparable GetDataValue(double pixelCoordinate)
        {
            return ToDataValue(pixelCoordinate);
        }

        protected virtual double Transform(double value)
        {
            return value;
        }

        protected virtual double InverseTransform(double value)
        {
            return value;
        }

        private double ToCoordinate(double value)
        {
            var min = Transform(Convert.ToDouble(VisibleRange.Min));
            var max = Transform(Convert.ToDouble(VisibleRange.Max));
            var fraction = (Transform(value) - min) / (max - min);
            return IsXAxis ? fraction * Length : (1 - fraction) * Length;
        }

        private double ToDataValue(double coordinate)
        {
            var min = Transform(Convert.ToDouble(VisibleRange.Min));
            var max = Transform(Convert.ToDouble(VisibleRange.Max));
            var fraction = IsXAxis ? coordinate / Length : 1 - coordinate / Length;
            return InverseTransform(min + fraction * (max - min));
        }

        private sealed class AxisCoordinateCalculator : ICoordinateCalculator<double>
        {
            private readonly NumericAxis axis;

            public AxisCoordinateCalculator(NumericAxis axis)
            {
                this.axis = axis;
            }

            public double GetCoordinate(double dataValue)
            {
                return axis.ToCoordinate(dataValue);
            }

            public double GetDataValue(double pixelCoordinate)
            {
                return axis.ToDataValue(pixelCoordinate);
            }
        }
    }
}

namespace SciChart.Charting.Visuals.Axes.LogarithmicAxis
{
    using System;

    /// <summary>A logarithmic axis (base 10): pixels follow the logarithm of the data value.</summary>
    public class LogarithmicNumericAxis : NumericAxis
    {
        public double LogarithmicBase { get; set; } = 10;

        protected override double Transform(double value)
        {
            return Math.Log(value, LogarithmicBase);
        }

        protected override double InverseTransform(double value)
        {
            return Math.Pow(LogarithmicBase, value);
        }
    }
}
