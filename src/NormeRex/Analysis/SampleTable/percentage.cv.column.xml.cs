using System;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.PlugIns;

namespace NormeRex.Analysis.SampleTable
{
    /// <summary>
    /// the values of this matrix are expressed as a percentage and not the range [0, 1]
    /// </summary>
    public class PercentageCVColumn : MatrixFunctionColumnBase
    {
        public PercentageCVColumn()
            : base(Func)
        {

        }

        /// <summary>
        /// Returns a single value holding the percentage CV, expressed as a percentage rather than
        /// a fraction.
        /// </summary>
        private static IPositionValue[] Func(ISampleValues samples)
        {
            var variance = samples.GetPercentageCV();

            var result = new[]
            {
                (PositionValue)variance
            };

            return result;
        }
    }
}
