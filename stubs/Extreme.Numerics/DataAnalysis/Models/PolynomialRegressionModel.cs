// Stand-in for the outside numerics library (Extreme.DataAnalysis.Models), handing the numerical work on to MathNet.Numerics.
using Extreme.Mathematics;
using Extreme.Mathematics.Curves;
using Extreme.Statistics;

namespace Extreme.DataAnalysis.Models
{
    /// <summary>
    /// Polynomial regression of the given degree by weighted least squares. Parameter k is the
    /// coefficient of x^k. Fit throws InsufficientDataException with fewer observations than
    /// coefficients.
    /// </summary>
    public class PolynomialRegressionModel : RegressionModel
    {
        private readonly double[] _x;
        private readonly int _degree;

        public PolynomialRegressionModel(double[] dependentVariable, double[] independentVariable, int degree) : base(dependentVariable)
        {
            _x = independentVariable;
            _degree = degree;
        }

        public Polynomial GetRegressionPolynomial() => new Polynomial(ParameterValues.ToArray());

        public double Predict(double x) => MathNet.Numerics.Polynomial.Evaluate(x, ParameterValues.ToArray());

        internal override void FitCore(double[] y, double[] weights, out double[] parameters, out double[] standardErrors, out double[] fittedValues)
        {
            var solution = LinearLeastSquares.Polynomial(_x, y, weights, _degree);
            parameters = solution.Coefficients;
            standardErrors = solution.StandardErrors;
            fittedValues = solution.FittedValues;
        }
    }
}
