/*
 * Column that reports the sample standard deviation of a sample's significant values as a single
 * PositionValue.
 */
using System;
using System.Linq;
using NormeRex.Data;

namespace NormeRex.Analysis.SampleTable
{
    public class StandardDeviationColumn : MatrixFunctionColumnBase
    {
        public StandardDeviationColumn()
            : base(Func)
        {

        }

        private static IPositionValue[] Func(ISampleValues samples)
        {
            var activeValues = samples.GetSignificantValues();

            // A sample standard deviation needs at least two values. With zero or one value the
            // result is NaN; for example, a single value of 5.0 gives NaN rather than 0.
            double stDev = activeValues.Count() > 1 ? StatisticHelpers.SampleStandardDeviation(activeValues) : double.NaN;

            var standardDeviationParameter = new[]
            {
                (PositionValue) stDev
            };

            return standardDeviationParameter;
        }
    }
}
