/*
 * Treats two doubles as matching when FloatComparer's tolerance check at 1E-06 passes, or else
 * when its relative check at 1E-05 passes.
 */
namespace CurveFitSupport
{
    internal static class ParameterComparison
    {
        public static bool ParametersMatch(double first, double second)
        {
            if (FloatComparer.AreEqualWithinTolerance(first, second, 1E-06))
            {
                return true;
            }

            return FloatComparer.AreRelativelyEqual(first, second, 1E-05);
        }
    }
}
