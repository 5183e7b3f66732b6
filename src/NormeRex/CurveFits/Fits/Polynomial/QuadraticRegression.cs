/*
 * Polynomial regression fixed at order 2, so at least three points are needed to fit.
 */
using NormeRex.CurveFits.Data;

namespace NormeRex.CurveFits.Fits.Polynomial
{
    public class QuadraticRegression : PolynomialRegression
    {
        public QuadraticRegression(CurveFitData data, Weights weights = null) : base(data, 2, weights)
        { }
    }
}
