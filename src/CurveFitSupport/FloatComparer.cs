/*
 * Compares doubles by absolute difference or by ratio, and counts two infinities or two NaNs as
 * equal.
 */
using System;

namespace CurveFitSupport {
    internal class FloatComparer {
        internal static bool AreEqualWithinTolerance(double first, double second, double tolerance) {
            if (AreBothInfiniteOrNaN(first, second))
                return true;
            return Math.Abs(first - second) < tolerance;
        }

        internal static bool AreRelativelyEqual(double first, double second, double tolerance) {
            if (AreBothInfiniteOrNaN(first, second))
                return true;
            // A ratio against zero is undefined, so this falls back to an absolute check: 0 and
            // 1e-9 with tolerance 1e-6 count as equal.
            if ((second == 0) || (first == 0))
                return AreEqualWithinTolerance(first, second, tolerance);
            // Abs ignores sign, so -2 and 2 count as equal. For 1.0005 and 1.0 with tolerance
            // 0.001, the test is |1.0005 - 1| = 0.0005 < 0.001, which is true.
            return AreEqualWithinTolerance(Math.Abs(first / second), 1, tolerance);
        }

        static bool AreBothInfiniteOrNaN(double first, double second) {
            // Sign is not checked, so positive and negative infinity count as a match.
            if (double.IsInfinity(first))
                if (double.IsInfinity(second))
                    return true;
            if (double.IsNaN(first))
                if (double.IsNaN(second))
                    return true;
            return false;
        }
    }
}
