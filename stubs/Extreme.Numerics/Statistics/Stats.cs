// Stand-in for the outside numerics library (Extreme.Statistics), handing the numerical work on to MathNet.Numerics.
using System;
using System.Linq;

namespace Extreme.Statistics
{
    /// <summary>
    /// Descriptive statistics.
    /// </summary>
    public static class Stats
    {
        /// <summary>
        /// The median of the absolute deviations from the median.
        /// </summary>
        public static double MedianAbsoluteDeviation(double[] values)
        {
            var median = MathNet.Numerics.Statistics.Statistics.Median(values);
            return MathNet.Numerics.Statistics.Statistics.Median(values.Select(v => Math.Abs(v - median)));
        }
    }
}
