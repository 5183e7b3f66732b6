// Stand-in for the outside numerics library (Extreme.Statistics), handing the numerical work on to MathNet.Numerics.
using System;
using Extreme.Mathematics;
using Extreme.Mathematics.Curves;
using Extreme.Mathematics.Optimization;

namespace Extreme.Statistics
{
    /// <summary>
    /// Regression of a dependent variable on an independent one through a nonlinear curve, fitted
    /// by Levenberg-Marquardt. The curve holds the best-fit parameters afterwards.
    /// </summary>
    public class NonlinearRegressionModel : RegressionModel
    {
        private readonly Vector<double> _independentVariable;

        public NonlinearRegressionModel(Vector<double> dependentVariable, Vector<double> independentVariable) : base(dependentVariable)
        {
            _independentVariable = independentVariable;
        }

        public NonlinearCurve Curve { get; set; }

        /// <summary>
        /// The parameters the fit starts from; the curve's current parameters if not set.
        /// </summary>
        public Vector<double> InitialGuess { get; set; }

        public LeastSquaresOptimizer Optimizer { get; } = new LevenbergMarquardtOptimizer();

        public Vector<double> WeightVector
        {
            get => Data.Weights.Data;
            set => Data.Weights.Data = value;
        }

        /// <summary>
        /// sqrt(RSS / (n - p)); there is none when there are no more observations than parameters.
        /// </summary>
        public override double StandardError
        {
            get
            {
                if (DegreesOfFreedom < 1)
                {
                    throw new ArgumentException("The standard error needs more observations than parameters.");
                }

                return base.StandardError;
            }
        }

        /// <summary>
        /// Fits the model (the same as Fit).
        /// </summary>
        public void Compute() => Fit();

        internal override void FitCore(double[] y, double[] weights, out double[] parameters, out double[] standardErrors, out double[] fittedValues)
        {
            var solution = NonlinearLeastSquares.Solve(Curve, _independentVariable, DependentVariable, Vector.Create(weights), InitialGuess, Optimizer);
            parameters = solution.Parameters;
            standardErrors = solution.StandardDeviations;
            fittedValues = solution.FittedValues;
        }
    }
}
