/*
 * Tells whether a double is an ordinary number, neither NaN nor infinite.
 */
namespace CurveFitSupport
{
    internal static class DoubleExtensions
    {
        internal static bool IsFiniteNumber(
            this double value)
        {
            return !double.IsNaN(value) && !double.IsInfinity(value);
        }
    }
}
