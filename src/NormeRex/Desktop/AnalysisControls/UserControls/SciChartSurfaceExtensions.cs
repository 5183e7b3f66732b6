/*
 * Resets the zoom of a chart surface by animating each Y axis and then each X axis to its visible
 * range limit. Before each animation, it logs that axis's current range and limit at debug level.
 */
using System;
using System.Linq;

using SciChart.Charting.Visuals;
using SciChart.Data.Model.Extensions;

namespace NormeRex.Desktop.AnalysisControls.UserControls
{
    public static class SciChartSurfaceExtensions
    {
        public static void ZoomExtentsToVisibleRangeLimit(this ISciChartSurface scs)
        {
            // Surface updates stay suspended until this block is disposed, which groups the
            // changes to all axes.
            using (scs.SuspendUpdates())
            {
                foreach (var yAxis in scs.YAxes)
                {
                    var yVisibleRangeLimit = yAxis.VisibleRangeLimit;
                    var yVisibleRange = yAxis.VisibleRange;
                    Common.Logger.Debug(string.Format("Reset zoom: current Y visible range: [{0}]-[{1}]", yVisibleRange.Min, yVisibleRange.Max));
                    Common.Logger.Debug(string.Format("Reset zoom: current Y visible range limit: [{0}]-[{1}]", yVisibleRangeLimit.Min, yVisibleRangeLimit.Max));
                    // Each animation runs for 500 ms toward the limit range. The range is read
                    // before the animation starts, so the log shows the value from before the
                    // reset.
                    yAxis.AnimateVisibleRangeTo(yVisibleRangeLimit, TimeSpan.FromMilliseconds(500));
                }
                foreach (var xAxis in scs.XAxes)
                {
                    var xVisibleRangeLimit = xAxis.VisibleRangeLimit;
                    var xVisibleRange = xAxis.VisibleRange;
                    Common.Logger.Debug(string.Format("Reset zoom: current X visible range: [{0}]-[{1}]", xVisibleRange.Min, xVisibleRange.Max));
                    Common.Logger.Debug(string.Format("Reset zoom: current X visible range limit: [{0}]-[{1}]", xVisibleRangeLimit.Min, xVisibleRangeLimit.Max));
                    xAxis.AnimateVisibleRangeTo(xVisibleRangeLimit, TimeSpan.FromMilliseconds(500));
                }
            }
        }
    }
}
