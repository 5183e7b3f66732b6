namespace Charting
{
	using System;
	using NormeRex.Data;

    /// <summary>
    /// Axis range scaling helpers.
    /// </summary>
    internal static class AxisScaling
    {
        /// <summary>
        /// True means the range is treated as skewed: the max is zero, or min/max is above 5/6 or
        /// below 0.2. Example: min 10, max 100 gives 0.1, skewed; min 50, max 100 gives 0.5, not
        /// skewed.
        /// </summary>
        public static bool IsSkewedRange(SegmentRange range)
        {
            // Ignore if max not set or set to 0
            var max = range.Max;
            if (max == 0.0)
            {
                return true;
            }

            var ratio = range.Min / max;
            return !(!(ratio > 0.8333333333333334) && !(ratio < 0.2));
        }

        /// <summary>
        /// Example: range 3 to 97 has length 94, increment 94 * 1.05 * 0.1 = 9.87, rounded to 10,
        /// giving 0 to 100.
        /// </summary>
        public static SegmentRange ExpandToTickBoundaries(SegmentRange range)
        {
            // Get reasonable increment
            var increment = GetIncrement(range);

            // Round to nearest arbitrary minimum and maximum values of the axis
            var newMin = System.Math.Floor(range.Min / increment) * increment;
            var newMax = System.Math.Ceiling(range.Max / increment) * increment;
            return new SegmentRange(newMin, newMax);
        }

        private static double GetIncrement(SegmentRange range)
        {
            // Aims for about ten ticks over the range widened by 5%.
            return RoundToNiceValue(range.GetLength() * 1.05 * 0.1);
        }

        private static double RoundToNiceValue(double value)
        {
            // Round the value down to the previous order of magnitude: 533689.123 to 100000, 83 to 10
            var order = value.GetFloorOrder();
            var multiple = System.Math.Pow(10, order);

            // Reduce to an order of single digit (533689.123 to 5.33689123, 83 to 8.3)
            // Round it up to 2, 5, or 10 (5.33689123 to 10, 8.3 to 10)
            // Restore the order (10 to 1000000, 10 to 100)
            var normalized = value / multiple;
            // A normalized value of exactly 2 or 5 moves to the next step: 2 becomes 5, and 5
            // becomes 10.
            return normalized < 2.0 ? 2.0 * multiple : normalized < 5.0 ? 5.0 * multiple : 10.0 * multiple;
        }
    }
}
