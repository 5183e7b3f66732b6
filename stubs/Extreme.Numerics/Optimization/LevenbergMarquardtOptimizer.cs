// Stand-in for the outside numerics library (Extreme.Mathematics.Optimization), handing the numerical work on to MathNet.Numerics.
using System;
using System.Collections.Generic;
using System.Linq;
using Extreme.Numerics;
using MathNet.Numerics.Optimization;

namespace Extreme.Mathematics.Optimization
{
    /// <summary>
    /// The Levenberg-Marquardt method, run by MathNet.Numerics' LevenbergMarquardtMinimizer.
    /// Bounds are kept by fitting an unbounded internal parameter that is mapped onto the allowed
    /// range (the mappings of MINUIT and lmfit); a parameter with equal bounds is held fixed. Where
    /// the model has no finite value, the minimizer sees a residual of 1e100, so that it steps back
    /// from parameters where the curve is undefined.
    /// </summary>
    public class LevenbergMarquardtOptimizer : LeastSquaresOptimizer
    {
        /// <summary>
        /// Whether the parameters are scaled by the size of their starting values.
        /// </summary>
        public bool AutoScale { get; set; } = true;

        private const double InvalidValueResidual = 1e100;

        internal override LeastSquaresSolution Minimize(Func<double[], double[]> model, double[] x, double[] y, double[] weights, double[] initialGuess)
        {
            var count = initialGuess.Length;
            var lower = LowerBounds?.ToArray() ?? Enumerable.Repeat(double.NegativeInfinity, count).ToArray();
            var upper = UpperBounds?.ToArray() ?? Enumerable.Repeat(double.PositiveInfinity, count).ToArray();
            var isFixed = Enumerable.Range(0, count).Select(i => lower[i] == upper[i]).ToArray();
            var start = Enumerable.Range(0, count).Select(i => Math.Min(Math.Max(initialGuess[i], lower[i]), upper[i])).ToArray();

            if (isFixed.All(f => f))
            {
                IterationsNeeded = 0;
                return new LeastSquaresSolution(model, y, weights, start, isFixed);
            }

            Func<double[], double[]> toExternal = q => Enumerable.Range(0, count).Select(i => ToExternal(q[i], lower[i], upper[i])).ToArray();
            var internalStart = Enumerable.Range(0, count).Select(i => isFixed[i] ? start[i] : ToInternal(start[i], lower[i], upper[i])).ToArray();

            var objective = ObjectiveFunction.NonlinearModel(
                (q, xValues) => MathNetBridge.ToMathNet(FiniteValues(model(toExternal(q.ToArray())), y)),
                MathNetBridge.ToMathNet(x),
                MathNetBridge.ToMathNet(y),
                MathNetBridge.ToMathNet(weights));

            var scales = AutoScale
                ? MathNetBridge.ToMathNet(internalStart.Select(q => q == 0 ? 1 : Math.Abs(q)).ToArray())
                : null;

            var minimizer = new LevenbergMarquardtMinimizer(maximumIterations: MaxIterations);
            var result = minimizer.FindMinimum(objective, MathNetBridge.ToMathNet(internalStart), null, null, scales,
                isFixed.Any(f => f) ? isFixed.ToList() : null);

            IterationsNeeded = Math.Max(result.Iterations, 0);
            return new LeastSquaresSolution(model, y, weights, toExternal(result.MinimizingPoint.ToArray()), isFixed);
        }

        private static double[] FiniteValues(double[] values, double[] y)
        {
            for (var i = 0; i < values.Length; i++)
            {
                if (double.IsNaN(values[i]) || double.IsInfinity(values[i]))
                {
                    values[i] = y[i] + InvalidValueResidual;
                }
            }

            return values;
        }

        private static double ToExternal(double q, double lower, double upper)
        {
            var hasLower = !double.IsInfinity(lower);
            var hasUpper = !double.IsInfinity(upper);
            if (lower == upper)
            {
                return lower;
            }

            if (hasLower && hasUpper)
            {
                return lower + (upper - lower) * (Math.Sin(q) + 1) / 2;
            }

            if (hasLower)
            {
                return lower - 1 + Math.Sqrt(q * q + 1);
            }

            if (hasUpper)
            {
                return upper + 1 - Math.Sqrt(q * q + 1);
            }

            return q;
        }

        private static double ToInternal(double p, double lower, double upper)
        {
            var hasLower = !double.IsInfinity(lower);
            var hasUpper = !double.IsInfinity(upper);
            if (hasLower && hasUpper)
            {
                return Math.Asin(2 * (p - lower) / (upper - lower) - 1);
            }

            if (hasLower)
            {
                return Math.Sqrt(Math.Pow(p - lower + 1, 2) - 1);
            }

            if (hasUpper)
            {
                return Math.Sqrt(Math.Pow(upper - p + 1, 2) - 1);
            }

            return p;
        }
    }
}
