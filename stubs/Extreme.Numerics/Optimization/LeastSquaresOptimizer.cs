// Stand-in for the outside numerics library (Extreme.Mathematics.Optimization), handing the numerical work on to MathNet.Numerics.
using System;

namespace Extreme.Mathematics.Optimization
{
    /// <summary>
    /// Finds the parameters of a model that minimise the weighted sum of squared residuals,
    /// sum w_i (y_i - f(x_i; p))^2, within optional bounds on the parameters.
    /// </summary>
    public abstract class LeastSquaresOptimizer : MultidimensionalOptimizer
    {
        /// <summary>
        /// Lower bounds of the parameters; negative infinity leaves a parameter free below.
        /// </summary>
        public Vector<double> LowerBounds { get; set; }

        /// <summary>
        /// Upper bounds of the parameters; positive infinity leaves a parameter free above. A
        /// parameter whose bounds are equal is held at that value.
        /// </summary>
        public Vector<double> UpperBounds { get; set; }

        /// <param name="model">The model's values at the x values for the given parameters.</param>
        internal abstract LeastSquaresSolution Minimize(Func<double[], double[]> model, double[] x, double[] y, double[] weights, double[] initialGuess);
    }
}
