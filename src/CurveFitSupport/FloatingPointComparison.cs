/*
 * Two doubles count as equal when FloatComparer's tolerance check at 1e-06 passes, with its
 * relative check at 1e-05 as the fallback.
 */
namespace CurveFitSupport
{
    internal static class FloatingPointComparison
    {
        public static bool AreApproximatelyEqual(double first, double second)
        {
            if (FloatComparer.AreEqualWithinTolerance(first, second, 1e-06))
                return true;
            return FloatComparer.AreRelativelyEqual(first, second, 1e-05);
        }
    }
}
