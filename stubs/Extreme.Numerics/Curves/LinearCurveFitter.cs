// Stand-in for the outside numerics library (Extreme.Mathematics.Curves), handing the numerical work on to MathNet.Numerics.
using Extreme.Mathematics.LinearAlgebra;
using Extreme.Statistics;
using Extreme.Numerics;

namespace Extreme.Mathematics.Curves
{
    /// <summary>
    /// Fits a polynomial (a curve linear in its parameters) to data by weighted least squares.
    /// After Fit the curve holds the best-fit coefficients.
    /// </summary>
    public class LinearCurveFitter
    {
        private LinearLeastSquares _solution;

        /// <summary>
        /// The curve to fit; its degree stays as it is.
        /// </summary>
        public Polynomial Curve { get; set; }

        public Vector<double> XValues { get; set; }

        public Vector<double> YValues { get; set; }

        /// <summary>
        /// Weights of the observations; none means all weights are 1.
        /// </summary>
        public Vector<double> WeightVector { get; set; }

        public Vector<double> BestFitParameters => Curve.Parameters;

        public Polynomial Fit()
        {
            var y = YValues.ToArray();
            _solution = LinearLeastSquares.Polynomial(XValues.ToArray(), y, MathNetBridge.WeightsOrOnes(WeightVector, y.Length), Curve.Degree);
            for (var i = 0; i < _solution.Coefficients.Length; i++)
            {
                Curve.Parameters[i] = _solution.Coefficients[i];
            }

            return Curve;
        }

        /// <summary>
        /// The standard deviations of the best-fit coefficients.
        /// </summary>
        public DenseVector GetStandardDeviations() => Vector.Create(_solution.StandardErrors);
    }
}
