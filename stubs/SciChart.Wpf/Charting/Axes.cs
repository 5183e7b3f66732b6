// Stand-in for SciChart's axes (SciChart.Charting.Visuals.Axes, not served): the contract of a chart axis with the
// members our code uses, and the surface's axis collection.
namespace SciChart.Charting.Visuals.Axes
{
    using System;
    using System.Collections.ObjectModel;
    using SciChart.Charting.Numerics.CoordinateCalculators;
    using SciChart.Charting.Visuals;
    using SciChart.Data.Model;

    public interface IAxis
    {
        IRange VisibleRange { get; set; }

        IRange VisibleRangeLimit { get; set; }

        void AnimateVisibleRangeTo(IRange range, TimeSpan duration);

        void ZoomBy(double minFraction, double maxFraction);

        ISciChartSurface ParentSurface { get; set; }

        IRange DataRange { get; }

        ICoordinateCalculator<double> GetCurrentCoordinateCalculator();

        double GetCoordinate(IComparable value);

        event EventHandler<VisibleRangeChangedEventArgs> VisibleRangeChanged;

        SciChart.Charting.Visuals.Axes.LabelProviders.NumericLabelProvider LabelProvider { get; set; }

        string AxisTitle { get; set; }
    }

    public class VisibleRangeChangedEventArgs : EventArgs
    {
        public VisibleRangeChangedEventArgs(IRange oldRange, IRange newRange)
        {
            OldVisibleRange = oldRange;
            NewVisibleRange = newRange;
        }

        public IRange OldVisibleRange { get; }

        public IRange NewVisibleRange { get; }
    }

    public class AxisCollection : ObservableCollection<IAxis>
    {
        public void ForEach(Action<IAxis> action)
        {
            foreach (var axis in this)
            {
                action(axis);
            }
        }
    }
}

namespace SciChart.Charting.Visuals.Axes.LabelProviders
{
    using System;
    using System.Globalization;
    using SciChart.Core.Extensions;

    /// <summary>Formats the tick labels of a numeric axis; a plain class (no WPF), as SciChart's is.</summary>
    public class NumericLabelProvider
    {
        public virtual string FormatLabel(IComparable dataValue)
        {
            return dataValue.ToDouble().ToString(CultureInfo.CurrentCulture);
        }
    }
}
