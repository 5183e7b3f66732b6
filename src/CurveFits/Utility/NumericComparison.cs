using System;

namespace CurveFits.Utility
{
    /// <summary>
    /// Comparisons of double values within a tolerance.  Infinities and NaNs are treated as matching each other.
    /// </summary>
    internal class NumericComparison
    {
        /// <summary>
        /// Whether the absolute difference between the two values is less than the given range.
        /// </summary>
        public static bool IsDifferenceInRange(double d1, double d2, double range)
        {
            // Any two infinities count as equal, whatever their signs, and so do two NaNs. Without
            // this check, NaN compares unequal to everything.
            if (AreMatchingSpecialNumbers(d1, d2))
                return true;

            // The comparison is strict, so a difference exactly equal to range fails.
            return Math.Abs(d1 - d2) < range;
        }

        /// <summary>
        /// Whether the ratio of the two values is within the given range of one.  Falls back to comparing the
        /// difference when either value is zero.
        /// </summary>
        public static bool IsRatioInRange(double d1, double d2, double range)
        {
            if (AreMatchingSpecialNumbers(d1, d2))
                return true;

            // When either value is zero the ratio is undefined, so the absolute difference is
            // compared instead.
            if (d2 == 0 || d1 == 0)
            {
                return IsDifferenceInRange(d1, d2, range);
            }

            // The absolute value makes the check ignore sign, so -2 and 2 count as within range of
            // each other.
            var ratio = Math.Abs(d1 / d2);
            return IsDifferenceInRange(ratio, 1, range);
        }

        private static bool AreMatchingSpecialNumbers(double d1, double d2)
        {
            if (double.IsInfinity(d1) && double.IsInfinity(d2))
                return true;
            if (double.IsNaN(d1) && double.IsNaN(d2))
                return true;

            return false;
        }
    }
}
