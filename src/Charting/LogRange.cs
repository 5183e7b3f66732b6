#region Using Directives
using System;
#endregion

namespace Charting
{
    /// <summary>
    /// Evenly spaced values on a base 10 logarithmic scale.
    /// </summary>
    class LogRange : ValueRange
    {
        private readonly double _initialValue;
        private readonly double _increment;

        /// <summary>
        /// Initializes a new instance of the <see cref="LogRange"/> class.
        /// </summary>
        /// <param name="min">The min.</param>
        /// <param name="max">The max.</param>
        /// <param name="numOfPoints">The num of points.</param>
        public LogRange(double min, double max, int numOfPoints)
            : base(min, max, numOfPoints)
        {
            // Stepping happens in log10 space, so min and max must be positive for the interior
            // points to be finite numbers.
            double logMin = Math.Log10(Min);
            double logMax = Math.Log10(Max);
            _initialValue = logMin;
            // Even spacing in log space: with min 1, max 1000 and 4 points the log step is 1,
            // giving 1, 10, 100, 1000.
            _increment = (logMax - logMin) / (NumOfPoints - 1);
        }

        protected override double InitialValue
        {
            get { return _initialValue; }
        }

        protected override double Increment
        {
            get { return _increment; }
        }

        protected override double MapValue(double value)
        {
            // Converts the stepped exponent back to the data scale.
            return Math.Pow(10d, value);
        }
    }
}
