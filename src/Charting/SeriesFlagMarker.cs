using SciChart.Charting.Visuals.Axes.LogarithmicAxis;
using SciChart.Data.Model;

namespace Charting
{
    /// <summary>
    /// The chart control's logarithmic axis: as SelectorHost, and its lower bound stays above zero (RangeCalculator).
    /// </summary>
    internal class SeriesFlagMarker : LogarithmicNumericAxis
    {
        public override IRange GetMaximumRange()
        {
            var range = base.GetMaximumRange();
            return IsXAxis ? RangeCalculator.CalculateAutoRange(this, range) : RangeCalculator.CalculatePaddedRange(this, range);
        }
    }
}
