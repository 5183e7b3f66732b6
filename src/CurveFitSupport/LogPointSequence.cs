/*
 * Produces values evenly spaced in base-10 logarithm between Min and Max by stepping in log space
 * and raising 10 to each step; for 1 to 1000 with 4 points the step is (3 - 0) / 3 = 1, giving 1,
 * 10, 100, 1000.
 */
using System;

namespace CurveFitSupport
{
    internal class LogPointSequence : PointSequence
    {
        private readonly double initialValue;
        private readonly double increment;

        public LogPointSequence(double min, double max, int numOfPoints)
            : base(min, max, numOfPoints)
        {
            // Min and Max need to be positive here for the logarithms to be finite numbers.
            var logMin = Math.Log10(Min);
            var logMax = Math.Log10(Max);
            initialValue = logMin;
            increment = (logMax - logMin) / (NumOfPoints - 1);
        }

        protected override double InitialValue => initialValue;

        protected override double Increment => increment;

        protected override double Transform(double value)
        {
            return Math.Pow(10d, value);
        }
    }
}
