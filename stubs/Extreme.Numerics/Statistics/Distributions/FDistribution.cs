// Stand-in for the outside numerics library (Extreme.Statistics.Distributions), handing the numerical work on to MathNet.Numerics.
using MathNet.Numerics.Distributions;

namespace Extreme.Statistics.Distributions
{
    /// <summary>
    /// Fisher's F distribution.
    /// </summary>
    public class FDistribution
    {
        private readonly FisherSnedecor _distribution;

        public FDistribution(double numeratorDegreesOfFreedom, double denominatorDegreesOfFreedom)
        {
            _distribution = new FisherSnedecor(numeratorDegreesOfFreedom, denominatorDegreesOfFreedom);
        }

        public double ProbabilityDensityFunction(double x) => _distribution.Density(x);

        public double DistributionFunction(double x) => _distribution.CumulativeDistribution(x);

        public double InverseDistributionFunction(double probability) => _distribution.InverseCumulativeDistribution(probability);
    }
}
