// Stand-in for the outside numerics library (Extreme.Statistics), handing the numerical work on to MathNet.Numerics.
using System;
using System.Linq;
using Extreme.Mathematics;
using MN = MathNet.Numerics.LinearAlgebra;

namespace Extreme.Statistics
{
    /// <summary>
    /// The weighted least-squares fit of a polynomial, solved by MathNet.Numerics' QR decomposition.
    /// </summary>
    internal sealed class LinearLeastSquares
    {
        private LinearLeastSquares(double[] coefficients, double[] fittedValues, double[] standardErrors)
        {
            Coefficients = coefficients;
            FittedValues = fittedValues;
            StandardErrors = standardErrors;
        }

        public double[] Coefficients { get; }

        public double[] FittedValues { get; }

        public double[] StandardErrors { get; }

        /// <summary>
        /// Coefficients c_0..c_degree minimising sum w_i (y_i - sum c_k x_i^k)^2, with standard
        /// errors from (X'WX)^-1 * RSS / (n - degree - 1).
        /// </summary>
        public static LinearLeastSquares Polynomial(double[] x, double[] y, double[] weights, int degree)
        {
            var n = y.Length;
            var p = degree + 1;
            if (n < p)
            {
                throw new InsufficientDataException($"A polynomial of degree {degree} needs at least {p} observations; there are {n}.");
            }

            var design = MN.Matrix<double>.Build.Dense(n, p, (i, k) => Math.Sqrt(weights[i]) * Math.Pow(x[i], k));
            var values = MN.Vector<double>.Build.Dense(n, i => Math.Sqrt(weights[i]) * y[i]);
            var coefficients = design.QR().Solve(values).ToArray();
            var fitted = x.Select(xi => MathNet.Numerics.Polynomial.Evaluate(xi, coefficients)).ToArray();
            var rss = Enumerable.Range(0, n).Sum(i => weights[i] * (y[i] - fitted[i]) * (y[i] - fitted[i]));
            var covariance = design.TransposeThisAndMultiply(design).Inverse() * (rss / (n - p));
            var standardErrors = Enumerable.Range(0, p).Select(k => Math.Sqrt(covariance[k, k])).ToArray();
            return new LinearLeastSquares(coefficients, fitted, standardErrors);
        }
    }
}
