using NormeRex.CurveFits;
using NormeRex.CurveFits.Fits;

namespace Charting
{
    /// <summary>
    /// The casts the curve sampler reads a curve fit with: a cubic spline, or null for any other fit.
    /// </summary>
    internal sealed class CubicSplineCast
    {
        internal static NormeRex.CurveFits.Fits.CubicSpline.CubicSpline AsCubicSpline(CurveFitBase value) => value as NormeRex.CurveFits.Fits.CubicSpline.CubicSpline;
    }

    /// <summary>
    /// A straight line fit (the linear regression), or null for any other fit.
    /// </summary>
    internal sealed class LinearFitCast
    {
        internal static LinearRegression AsLinearFit(CurveFitBase value) => value as LinearRegression;
    }
}
