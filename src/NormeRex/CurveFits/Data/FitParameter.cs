using NormeRex.CurveFits.Data;
using System;

namespace NormeRex.CurveFits.Data
{
    /// <summary>
    /// Data object to hold the fit parameter as a string and its current value.
    /// </summary>
    public class FitParameter
    {
        public FitParameter(string parameter, string description, double value,
            double errorValue = 0.0,
            ConfidenceInterval confidenceInterval = null)
        {
            Parameter = parameter;
            Description = description;
            Value = value;
            ErrorValue = FixError(errorValue);
            // A missing interval becomes an empty interval, so ConfidenceInterval is never null.
            ConfidenceInterval = confidenceInterval ?? ConfidenceInterval.Empty();
        }

        /// <summary>
        /// Errors within 1e-15 of zero are treated as exactly zero, so rounding noise does not show
        /// as a tiny non-zero error.
        /// </summary>
        private double FixError(double d)
        {
            if (Math.Abs(d) < 1e-15)
            {
                return 0.0;
            }
            return d;
        }

        /// <summary>
        /// Parameter name
        /// </summary>
        public string Parameter { get; }

        /// <summary>
        /// Description of parameter
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// Value of parameter
        /// </summary>
        public double Value { get; }

        /// <summary>
        /// Estimated error value of parameter
        /// </summary>
        public double ErrorValue { get; }

        /// <summary>
        /// Confidence interval of parameter
        /// </summary>
        public ConfidenceInterval ConfidenceInterval { get; }
    }
}
