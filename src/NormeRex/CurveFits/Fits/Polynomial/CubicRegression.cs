/*
 * Polynomial regression fixed at order 3, so at least four points are needed to fit.
 */
using NormeRex.CurveFits.Data;

namespace NormeRex.CurveFits.Fits.Polynomial
{
    public class CubicRegression : PolynomialRegression
    {
        public CubicRegression(CurveFitData data, Weights weights = null) : base(data, 3, weights)
        { }
    }
}
