/*
 * Polynomial regression fixed at order 4 through a public constant, so fitting needs at least five
 * points.
 */
using NormeRex.CurveFits.Data;

namespace NormeRex.CurveFits.Fits.Polynomial
{
    public class QuarticRegression : PolynomialRegression
    {
        public const int QuarticRegressionOrder = 4;

        public QuarticRegression(CurveFitData data, Weights weights = null) : base(data, QuarticRegressionOrder, weights)
        { }
    }
}
