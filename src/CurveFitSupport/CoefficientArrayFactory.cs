using NormeRex.CurveFits.Fits.NonLinear.Curves;

namespace CurveFitSupport
{
    /// <summary>
    /// An empty array for the coefficients of a curve, filled in by the curve.
    /// </summary>
    internal static class CoefficientArrayFactory
    {
        public static Coefficient[] CreateArray(int count)
        {
            return new Coefficient[count];
        }
    }
}
