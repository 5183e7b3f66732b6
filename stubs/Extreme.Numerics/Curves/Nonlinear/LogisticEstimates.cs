// Stand-in for the outside numerics library (Extreme.Mathematics.Curves.Nonlinear), handing the numerical work on to MathNet.Numerics.
using System;
using System.Linq;

namespace Extreme.Mathematics.Curves.Nonlinear
{
    /// <summary>
    /// Starting values for logistic curves y = d + (a - d) / (1 + (x/c)^b), read off the data: a
    /// and d just beyond the responses at the smallest and the largest x, and b and c from the
    /// straight line ln((y - a)/(d - y)) = b ln x - b ln c through the points with x above zero.
    /// </summary>
    internal static class LogisticEstimates
    {
        public static double[] Estimate(double[] x, double[] y)
        {
            var order = Enumerable.Range(0, x.Length).OrderBy(i => x[i]).ToArray();
            var first = y[order[0]];
            var last = y[order[order.Length - 1]];
            var margin = 0.05 * (y.Max() - y.Min());
            if (margin == 0)
            {
                margin = Math.Max(Math.Abs(first), 1) * 0.05;
            }

            var rising = last >= first;
            var initial = rising ? y.Min() - margin : y.Max() + margin;
            var final = rising ? y.Max() + margin : y.Min() - margin;

            var points = Enumerable.Range(0, x.Length).Where(i => x[i] > 0).ToArray();
            var hillSlope = 1.0;
            var center = points.Length > 0 ? MathNet.Numerics.Statistics.Statistics.Median(points.Select(i => x[i])) : 1.0;
            if (points.Select(i => x[i]).Distinct().Count() >= 2)
            {
                var line = MathNet.Numerics.Fit.Line(
                    points.Select(i => Math.Log(x[i])).ToArray(),
                    points.Select(i => Math.Log((y[i] - initial) / (final - y[i]))).ToArray());
                if (line.Item2 != 0 && !double.IsNaN(line.Item2) && !double.IsInfinity(line.Item2))
                {
                    hillSlope = line.Item2;
                    center = Math.Exp(-line.Item1 / line.Item2);
                }
            }

            return new[] { initial, final, center, hillSlope };
        }
    }
}
