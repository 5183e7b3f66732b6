// Stand-in for the outside numerics library (Extreme.Statistics), handing the numerical work on to MathNet.Numerics.
using Extreme.Mathematics;
using MathNet.Numerics.Distributions;

namespace Extreme.Statistics
{
    /// <summary>
    /// An estimated parameter of a regression model.
    /// </summary>
    public sealed class Parameter
    {
        private readonly int _degreesOfFreedom;

        internal Parameter(double value, double standardError, int degreesOfFreedom)
        {
            Value = value;
            StandardError = standardError;
            _degreesOfFreedom = degreesOfFreedom;
        }

        public double Value { get; }

        internal double StandardError { get; }

        /// <summary>
        /// The interval that holds the true value with the given probability (e.g. 0.95), from
        /// Student's t distribution with the model's residual degrees of freedom.
        /// </summary>
        public Interval GetConfidenceInterval(double confidenceLevel)
        {
            var t = StudentT.InvCDF(0, 1, _degreesOfFreedom, (1 + confidenceLevel) / 2);
            return new Interval(Value - t * StandardError, Value + t * StandardError);
        }
    }
}
