/*
 * Polynomial regression fixed at order 5 through a public constant, so fitting needs at least six
 * points.
 */
using NormeRex.CurveFits.Data;

namespace NormeRex.CurveFits.Fits.Polynomial
{
    public class QuinticRegression : PolynomialRegression
    {
        public const int QuinticRegressionOrder = 5;

        public QuinticRegression(CurveFitData data, Weights weights = null) : base(data, QuinticRegressionOrder, weights)
        { }
    }
}
