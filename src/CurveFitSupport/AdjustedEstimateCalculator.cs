/*
 * Adds 2k(k+1)/(n−k−1) to p, and returns NaN when n < k+2 so that the denominator is always
 * positive.
 */
using System;

namespace CurveFitSupport
{
    internal class AdjustedEstimateCalculator
    {
        public static double ComputeAdjustedEstimate(
            double p,
            int n,
            int k)
        {
            if (k == 0)
            {
                throw new ArgumentException("k cannot be zero");
            }

            if (n == 0)
            {
                throw new ArgumentException("n cannot be zero");
            }

            // For example, p=10, n=10, k=2 gives 10 + 12/7 ≈ 11.71.
            return n < k + 2
                ? double.NaN
                : p + (2 * k * (k + 1d)) / (n - k - 1);
        }
    }
}
