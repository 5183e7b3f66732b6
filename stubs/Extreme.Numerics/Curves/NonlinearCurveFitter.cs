// Stand-in for the outside numerics library (Extreme.Mathematics.Curves), handing the numerical work on to MathNet.Numerics.
using System.Linq;
using Extreme.Mathematics.LinearAlgebra;
using Extreme.Mathematics.Optimization;
using Extreme.Numerics;

namespace Extreme.Mathematics.Curves
{
    /// <summary>
    /// Fits a nonlinear curve to data by weighted least squares (Levenberg-Marquardt). After Fit
    /// the curve holds the best-fit parameters.
    /// </summary>
    public class NonlinearCurveFitter
    {
        private LeastSquaresSolution _solution;

        public NonlinearCurve Curve { get; set; }

        public Vector<double> XValues { get; set; }

        public Vector<double> YValues { get; set; }

        /// <summary>
        /// Weights of the observations; none means all weights are 1.
        /// </summary>
        public Vector<double> WeightVector { get; set; }

        /// <summary>
        /// The parameters the fit starts from; the curve's current parameters if not set.
        /// </summary>
        public Vector<double> InitialGuess { get; set; }

        public LeastSquaresOptimizer Optimizer { get; } = new LevenbergMarquardtOptimizer();

        public Vector<double> LowerBounds
        {
            get => Optimizer.LowerBounds;
            set => Optimizer.LowerBounds = value;
        }

        public Vector<double> UpperBounds
        {
            get => Optimizer.UpperBounds;
            set => Optimizer.UpperBounds = value;
        }

        /// <summary>
        /// Fits the curve and returns its best-fit parameters.
        /// </summary>
        public Vector<double> Fit()
        {
            _solution = NonlinearLeastSquares.Solve(Curve, XValues, YValues, WeightVector, InitialGuess, Optimizer);
            return Curve.Parameters;
        }

        /// <summary>
        /// The standard deviations of the best-fit parameters (zero for a parameter held fixed).
        /// </summary>
        public DenseVector GetStandardDeviations() => Vector.Create(_solution.StandardDeviations);

        /// <summary>
        /// sqrt(weighted residual sum of squares / (observations - free parameters)).
        /// </summary>
        public double StandardError => _solution.StandardError;
    }

    /// <summary>
    /// The least-squares fit of a nonlinear curve, shared by the curve fitter and the regression model.
    /// </summary>
    internal static class NonlinearLeastSquares
    {
        public static LeastSquaresSolution Solve(NonlinearCurve curve, Vector<double> xValues, Vector<double> yValues,
            Vector<double> weightVector, Vector<double> initialGuess, LeastSquaresOptimizer optimizer)
        {
            var x = xValues.ToArray();
            var y = yValues.ToArray();
            var guess = (initialGuess ?? curve.Parameters).ToArray();
            if (x.Length < guess.Length)
            {
                throw new InsufficientDataException(
                    $"There are {x.Length} observations, fewer than the {guess.Length} parameters of the curve.");
            }

            var solution = optimizer.Minimize(parameters => Evaluate(curve, parameters, x), x, y,
                MathNetBridge.WeightsOrOnes(weightVector, y.Length), guess);
            for (var i = 0; i < solution.Parameters.Length; i++)
            {
                curve.Parameters[i] = solution.Parameters[i];
            }

            return solution;
        }

        private static double[] Evaluate(Curve curve, double[] parameters, double[] x)
        {
            for (var i = 0; i < parameters.Length; i++)
            {
                curve.Parameters[i] = parameters[i];
            }

            return x.Select(curve.ValueAt).ToArray();
        }
    }
}
