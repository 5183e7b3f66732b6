// Stand-in for the outside numerics library (Extreme.Mathematics.Evaluation), handing the numerical work on to MathNet.Numerics.
using System;
using System.Linq;
using MathNet.Numerics.Distributions;

namespace Extreme.Mathematics.Evaluation
{
    /// <summary>
    /// Goodness-of-fit statistics of a weighted least-squares fit with p parameters to n
    /// observations: residual degrees of freedom n - p, model degrees of freedom p - 1, sums of
    /// squares weighted, the total one about the weighted mean.
    /// </summary>
    internal sealed class FitStatistics
    {
        private readonly double[] _weightedResiduals;

        public FitStatistics(double[] y, double[] fittedValues, double[] weights, int parameterCount)
        {
            var n = y.Length;
            ObservationCount = n;
            ParameterCount = parameterCount;
            var mean = Enumerable.Range(0, n).Sum(i => weights[i] * y[i]) / weights.Sum();
            TotalSumOfSquares = Enumerable.Range(0, n).Sum(i => weights[i] * (y[i] - mean) * (y[i] - mean));
            _weightedResiduals = Enumerable.Range(0, n).Select(i => Math.Sqrt(weights[i]) * (y[i] - fittedValues[i])).ToArray();
            ResidualSumOfSquares = _weightedResiduals.Sum(r => r * r);
        }

        public int ObservationCount { get; }

        public int ParameterCount { get; }

        public double TotalSumOfSquares { get; }

        public double ResidualSumOfSquares { get; }

        public int DegreesOfFreedom => ObservationCount - ParameterCount;

        public double RSquared => 1 - ResidualSumOfSquares / TotalSumOfSquares;

        public double AdjustedRSquared => 1 - (1 - RSquared) * (ObservationCount - 1) / DegreesOfFreedom;

        public double StandardError => Math.Sqrt(ResidualSumOfSquares / DegreesOfFreedom);

        public double FStatistic =>
            (TotalSumOfSquares - ResidualSumOfSquares) / (ParameterCount - 1) / (ResidualSumOfSquares / DegreesOfFreedom);

        /// <summary>
        /// The probability of an F statistic at least this large if the model explained nothing;
        /// NaN when either degrees of freedom is not positive, 0 for a model without residual, 1 for one that explains nothing.
        /// </summary>
        public double PValue
        {
            get
            {
                if (ParameterCount < 2 || DegreesOfFreedom < 1 || double.IsNaN(FStatistic))
                {
                    return double.NaN;
                }

                // A model that explains every point (no residual) has an infinite F statistic; one
                // that explains nothing can give a slightly negative one by rounding.
                if (double.IsPositiveInfinity(FStatistic))
                {
                    return 0;
                }
                if (FStatistic < 0)
                {
                    return 1;
                }

                return 1 - FisherSnedecor.CDF(ParameterCount - 1, DegreesOfFreedom, FStatistic);
            }
        }

        public double AkaikeInformationCriterion =>
            ObservationCount * Math.Log(ResidualSumOfSquares / ObservationCount) + 2 * ParameterCount;

        public double BayesianInformationCriterion =>
            ObservationCount * Math.Log(ResidualSumOfSquares / ObservationCount) + ParameterCount * Math.Log(ObservationCount);

        /// <summary>
        /// sum (e_i - e_i-1)^2 / sum e_i^2 over the weighted residuals in data order.
        /// </summary>
        public double DurbinWatsonStatistic
        {
            get
            {
                var differences = 0.0;
                for (var i = 1; i < _weightedResiduals.Length; i++)
                {
                    differences += Math.Pow(_weightedResiduals[i] - _weightedResiduals[i - 1], 2);
                }

                return differences / ResidualSumOfSquares;
            }
        }
    }
}
