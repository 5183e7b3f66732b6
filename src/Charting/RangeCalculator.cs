/*
 * Computes padded visible ranges for a chart axis from the range it is handed and the points of
 * every visible FlaggedLineRenderableSeries on the axis's surface. CalculatePaddedRange works on
 * the points' Y values and CalculateAutoRange on their X values. Both widen the input range to
 * cover the points, pad each end by a tenth of min plus max, and then let finite VisibleRangeLimit
 * bounds override the padded ends. The methods share no state and may be called in either order.
 */
using System;
using System.Linq;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Core.Extensions;
using SciChart.Data.Model;

namespace Charting
{
    internal static class RangeCalculator
    {
        /// <summary>
        /// Returns the range unchanged when the axis's parent surface can't be cast to a
        /// SciChartSurface.
        /// </summary>
        public static IRange CalculatePaddedRange(IAxis axis, IRange range)
        {
            var surface = SciChartSurfaceAsCaster.AsSciChartSurface(axis.ParentSurface);
            if (surface == null)
            {
                return range;
            }

            var visibleSeries = surface.RenderableSeries.Where(series => series.IsVisible).ToList();
            double? minValue = null;
            double? maxValue = null;
            foreach (var series in visibleSeries.OfType<FlaggedLineRenderableSeries>())
            {
                // A series with no points contributes the input range's own bounds, so the result
                // is the same as if that series were absent.
                var seriesMin = series.PointsInfo.Any()
                    ? series.PointsInfo.Min(point => point.Y)
                    : DoubleUnbox.Unbox(range.Min);
                var seriesMax = series.PointsInfo.Any()
                    ? series.PointsInfo.Max(point => point.Y)
                    : DoubleUnbox.Unbox(range.Max);
                minValue = minValue.HasValue ? Math.Min(seriesMin, minValue.Value) : seriesMin;
                maxValue = maxValue.HasValue
                    ? Math.Max(seriesMax, maxValue.Value)
                    : seriesMax;
            }

            var min =
            minValue.HasValue ? Math.Min(DoubleUnbox.Unbox(range.Min), minValue.Value) : DoubleUnbox.Unbox(range.Min);
            // When the combined minimum equals either of these two exact values, the input range's
            // minimum is set aside and only the series minimum is kept, or the input minimum
            // itself when no series was found.
            if (Math.Abs(min - 1.0 / Math.Pow(1000, 100)) < double.Epsilon || Math.Abs(min + Math.Pow(1000, 100)) < double.Epsilon)
            {
                min = minValue ?? DoubleUnbox.Unbox(range.Min);
            }

            var max = maxValue.HasValue ? Math.Max(DoubleUnbox.Unbox(range.Max), maxValue.Value) : DoubleUnbox.Unbox(range.Max);
            // Same rule for the maximum, with its single value.
            if (Math.Abs(max - Math.Pow(1000, 100)) < double.Epsilon)
            {
                max = maxValue ?? DoubleUnbox.Unbox(range.Max);
            }

            // The padding takes its sign from min plus max, so the Math.Min/Math.Max pairs below
            // pick the outward end either way: min 2, max 8 gives padding 1 and range 1 to 9; min
            // -8, max -2 gives padding -1 and range -9 to -1.
            var padding = (min + max) / 10;
            // For an axis that passes this cast, a VisibleRangeLimit bound wins unless it sits at
            // double.MinValue or double.MaxValue, where the padded end is used instead.
            if (SeriesFlagMarkerCast.TryCast(axis) != null)
            {
                var lower = axis.VisibleRangeLimit != null && !(Math.Abs(double.MinValue - DoubleUnbox.Unbox(axis.VisibleRangeLimit.Min)) < double.Epsilon)
                    ? DoubleUnbox.Unbox(axis.VisibleRangeLimit.Min)
                    : Math.Min(min - padding, min + padding);
                var upper = axis.VisibleRangeLimit != null && !(Math.Abs(double.MaxValue - DoubleUnbox.Unbox(axis.VisibleRangeLimit.Max)) < double.Epsilon)
                    ? DoubleUnbox.Unbox(axis.VisibleRangeLimit.Max)
                    : Math.Max(max + padding, max - padding);
                // A lower end at or below zero becomes half the minimum: min 0.5 and max 9.5 give
                // padding 1 and lower -0.5, which is replaced by 0.25.
                return new DoubleRange(lower <= 0 ? min / 2 : lower, upper);
            }

            var paddedRange = new DoubleRange(Math.Min(min - padding, min + padding), Math.Max(max + padding, max - padding));
            // Other axes get the same choice per bound between limit and padded end, and with no
            // limit the padded range is returned as is.
            return axis.VisibleRangeLimit != null
                ? new DoubleRange(Math.Abs(double.MinValue - DoubleUnbox.Unbox(axis.VisibleRangeLimit.Min)) < double.Epsilon ? paddedRange.Min : DoubleUnbox.Unbox(axis.VisibleRangeLimit.Min),
                    Math.Abs(double.MaxValue - DoubleUnbox.Unbox(axis.VisibleRangeLimit.Max)) < double.Epsilon ? paddedRange.Max : DoubleUnbox.Unbox(axis.VisibleRangeLimit.Max))
                : paddedRange;
        }

        public static IRange CalculateAutoRange(IAxis axis, IRange range)
        {
            var surface = SciChartSurfaceAsCaster.AsSciChartSurface(axis.ParentSurface);
            if (surface == null)
            {
                return range;
            }

            var visibleSeries = surface.RenderableSeries.Where(series => series.IsVisible).ToList();
            double? minValue = null;
            double? maxValue = null;
            foreach (var series in visibleSeries.OfType<FlaggedLineRenderableSeries>())
            {
                var seriesMin = series.PointsInfo.Any()
                    ? series.PointsInfo.Min(point => point.X)
                    : DoubleUnbox.Unbox(range.Min);
                var seriesMax = series.PointsInfo.Any()
                    ? series.PointsInfo.Max(point => point.X)
                    : DoubleUnbox.Unbox(range.Max);
                minValue = minValue.HasValue ? Math.Min(seriesMin, minValue.Value) : seriesMin;
                maxValue = maxValue.HasValue
                    ? Math.Max(seriesMax, maxValue.Value)
                    : seriesMax;
            }

            // Unlike the Y path, the X minimum and maximum are used without checking them against
            // special values.
            var min =
                minValue.HasValue ? Math.Min(DoubleUnbox.Unbox(range.Min), minValue.Value) : DoubleUnbox.Unbox(range.Min);
            var max = maxValue.HasValue ? Math.Max(DoubleUnbox.Unbox(range.Max), maxValue.Value) : DoubleUnbox.Unbox(range.Max);
            var padding = (min + max) / 10;
            if (SeriesFlagMarkerCast.TryCast(axis) != null)
            {
                var lower = axis.VisibleRangeLimit != null && !(Math.Abs(double.MinValue - DoubleUnbox.Unbox(axis.VisibleRangeLimit.Min)) < double.Epsilon)
                    ? DoubleUnbox.Unbox(axis.VisibleRangeLimit.Min)
                    : Math.Min(min - padding, min + padding);
                var upper = axis.VisibleRangeLimit != null && !(Math.Abs(double.MaxValue - DoubleUnbox.Unbox(axis.VisibleRangeLimit.Max)) < double.Epsilon)
                    ? DoubleUnbox.Unbox(axis.VisibleRangeLimit.Max)
                    : Math.Max(max + padding, max - padding);
                return new DoubleRange(lower <= 0 ? min / 2 : lower, upper);
            }

            var paddedRange = new DoubleRange(Math.Min(min - padding, min + padding),
                Math.Max(max + padding, max - padding));
            return axis.VisibleRangeLimit != null
                ? new DoubleRange(Math.Abs(double.MinValue - DoubleUnbox.Unbox(axis.VisibleRangeLimit.Min)) < double.Epsilon ? paddedRange.Min : DoubleUnbox.Unbox(axis.VisibleRangeLimit.Min),
                    Math.Abs(double.MaxValue - DoubleUnbox.Unbox(axis.VisibleRangeLimit.Max)) < double.Epsilon ? paddedRange.Max : DoubleUnbox.Unbox(axis.VisibleRangeLimit.Max))
                : paddedRange;
        }
    }
}
