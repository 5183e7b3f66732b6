// Stand-in for the outside numerics library (Extreme.DataAnalysis.Models), handing the numerical work on to MathNet.Numerics.
using Extreme.Mathematics;
using Extreme.Mathematics.Curves;
using Extreme.Statistics;

namespace Extreme.DataAnalysis.Models
{
    /// <summary>
    /// Straight-line regression y = c + m x by weighted least squares. Parameter 0 is the
    /// intercept c, parameter 1 the slope m.
    /// </summary>
    public class SimpleRegressionModel : RegressionModel
    {
        private readonly double[] _x;

        public SimpleRegressionModel(double[] dependentVariable, double[] independentVariable) : base(dependentVariable)
        {
            _x = independentVariable;
        }

        public Polynomial GetRegressionLine() => new Polynomial(ParameterValues.ToArray());

        internal override void FitCore(double[] y, double[] weights, out double[] parameters, out double[] standardErrors, out double[] fittedValues)
        {
            var solution = LinearLeastSquares.Polynomial(_x, y, weights, 1);
            parameters = solution.Coefficients;
            standardErrors = solution.StandardErrors;
            fittedValues = solution.FittedValues;
        }
    }
}
