using SciChart.Charting.Visuals.Axes;
using SciChart.Data.Model;

namespace Charting
{
    /// <summary>
    /// The chart control's linear axis: its range on zoom to extents is padded around the visible flaggable series
    /// (RangeCalculator: X by the points' X, Y by their Y), within the axis' limit.
    /// </summary>
    internal class SelectorHost : NumericAxis
    {
        public override IRange GetMaximumRange()
        {
            var range = base.GetMaximumRange();
            return IsXAxis ? RangeCalculator.CalculateAutoRange(this, range) : RangeCalculator.CalculatePaddedRange(this, range);
        }
    }
}
