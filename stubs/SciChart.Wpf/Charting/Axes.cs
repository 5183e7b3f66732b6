// Stand-in for SciChart's axes (SciChart.Charting.Visuals.Axes, not served): the contract of a chart axis with the
// members our code uses, and the surface's axis collection.
namespace SciChart.Charting.Visuals.Axes
{
    using System;
    using System.Collections.ObjectModel;
    using SciChart.Data.Model;

    public interface IAxis
    {
        IRange VisibleRange { get; set; }

        IRange VisibleRangeLimit { get; set; }

        void AnimateVisibleRangeTo(IRange range, TimeSpan duration);

        void ZoomBy(double minFraction, double maxFraction);
    }

    public class AxisCollection : ObservableCollection<IAxis>
    {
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
