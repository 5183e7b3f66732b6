// Stand-in for the outside numerics library (Extreme.Mathematics.Optimization), handing the numerical work on to MathNet.Numerics.
using System;
using System.Linq;
using MN = MathNet.Numerics.LinearAlgebra;

namespace Extreme.Mathematics.Optimization
{
    /// <summary>
    /// The result of a weighted least-squares fit: the parameters, the fitted values and the
    /// covariance of the parameters, (J'WJ)^-1 * RSS / (n - free parameters), J being the Jacobian
    /// of the model with respect to the free parameters at the solution.
    /// </summary>
    internal sealed class LeastSquaresSolution
    {
        public LeastSquaresSolution(Func<double[], double[]> model, double[] y, double[] weights, double[] parameters, bool[] isFixed)
        {
            Parameters = parameters;
            FittedValues = model(parameters);
            ResidualSumOfSquares = Enumerable.Range(0, y.Length).Sum(i => weights[i] * (y[i] - FittedValues[i]) * (y[i] - FittedValues[i]));
            FreeParameterCount = isFixed.Count(f => !f);
            DegreesOfFreedom = y.Length - FreeParameterCount;
            StandardDeviations = new double[parameters.Length];

            var free = Enumerable.Range(0, parameters.Length).Where(i => !isFixed[i]).ToArray();
            if (free.Length == 0)
            {
                return;
            }

            // Central differences, with steps as MathNet.Numerics takes them for its own Jacobians.
            var jacobian = MN.Matrix<double>.Build.Dense(y.Length, free.Length);
            for (var column = 0; column < free.Length; column++)
            {
                var index = free[column];
                var step = 3e-6 * Math.Max(Math.Abs(parameters[index]), 1.4901161193847656E-08);
                var plus = (double[])parameters.Clone();
                var minus = (double[])parameters.Clone();
                plus[index] += step;
                minus[index] -= step;
                var valuesPlus = model(plus);
                var valuesMinus = model(minus);
                for (var row = 0; row < y.Length; row++)
                {
                    jacobian[row, column] = Math.Sqrt(weights[row]) * (valuesPlus[row] - valuesMinus[row]) / (2 * step);
                }
            }

            // Leaves the model at the solution again.
            model(parameters);
            if (jacobian.Enumerate().Any(v => double.IsNaN(v) || double.IsInfinity(v)))
            {
                foreach (var index in free)
                {
                    StandardDeviations[index] = double.NaN;
                }

                return;
            }

            var covariance = jacobian.TransposeThisAndMultiply(jacobian).PseudoInverse() * (ResidualSumOfSquares / DegreesOfFreedom);
            for (var column = 0; column < free.Length; column++)
            {
                StandardDeviations[free[column]] = Math.Sqrt(covariance[column, column]);
            }
        }

        public double[] Parameters { get; }

        public double[] FittedValues { get; }

        public double ResidualSumOfSquares { get; }

        public int FreeParameterCount { get; }

        public int DegreesOfFreedom { get; }

        public double[] StandardDeviations { get; }

        /// <summary>
        /// sqrt(RSS / (n - free parameters)).
        /// </summary>
        public double StandardError => Math.Sqrt(ResidualSumOfSquares / DegreesOfFreedom);
    }
}
