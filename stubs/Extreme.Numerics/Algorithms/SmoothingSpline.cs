// Stand-in for the outside numerics library (Extreme.Mathematics.Algorithms), handing the numerical work on to MathNet.Numerics.
using System;
using System.Linq;
using MN = MathNet.Numerics.LinearAlgebra;

namespace Extreme.Mathematics.Algorithms
{
    /// <summary>
    /// The cubic smoothing spline (Reinsch): with p in [0, 1] it minimises
    /// p * sum (y_i - f(x_i))^2 + (1 - p) * integral f''(x)^2 dx. The result is the natural cubic
    /// spline through the smoothed values that this returns: p = 1 interpolates the data, p = 0 gives
    /// the least-squares straight line.
    /// </summary>
    internal static class SmoothingSpline
    {
        /// <param name="x">Knots, strictly increasing.</param>
        /// <param name="y">Data values at the knots.</param>
        /// <param name="p">Smoothing parameter.</param>
        public static double[] SmoothedValues(double[] x, double[] y, double p)
        {
            if (p < 0 || p > 1)
            {
                throw new ArgumentOutOfRangeException(nameof(p), "The smoothing parameter must lie between 0 and 1.");
            }

            var n = x.Length;
            if (n <= 2 || p == 1)
            {
                return (double[])y.Clone();
            }

            if (p == 0)
            {
                var line = MathNet.Numerics.Fit.Line(x, y);
                return x.Select(xi => line.Item1 + line.Item2 * xi).ToArray();
            }

            var lambda = (1 - p) / p;
            var h = new double[n - 1];
            for (var i = 0; i < n - 1; i++)
            {
                h[i] = x[i + 1] - x[i];
            }

            // Q (n x n-2) holds the second divided differences, R (n-2 x n-2) the integrals of the
            // products of the hat functions of the second derivative.
            var q = MN.Matrix<double>.Build.Dense(n, n - 2);
            var r = MN.Matrix<double>.Build.Dense(n - 2, n - 2);
            for (var j = 1; j < n - 1; j++)
            {
                var column = j - 1;
                q[j - 1, column] = 1 / h[j - 1];
                q[j, column] = -1 / h[j - 1] - 1 / h[j];
                q[j + 1, column] = 1 / h[j];
                r[column, column] = (h[j - 1] + h[j]) / 3;
                if (column + 1 < n - 2)
                {
                    r[column, column + 1] = h[j] / 6;
                    r[column + 1, column] = h[j] / 6;
                }
            }

            var values = MN.Vector<double>.Build.DenseOfArray(y);
            var secondDerivatives = (r + lambda * q.TransposeThisAndMultiply(q)).Solve(q.TransposeThisAndMultiply(values));
            return (values - lambda * (q * secondDerivatives)).ToArray();
        }
    }
}
