/*
 * Column that reports the standard error from the sample values as a single PositionValue, passed
 * to the base class as its matrix function.
 */
using System;

namespace NormeRex.Analysis.SampleTable
{
    public class StandardErrorColumn : MatrixFunctionColumnBase
    {
        public StandardErrorColumn()
            : base(Func)
        {

        }

        private static IPositionValue[] Func(ISampleValues samples)
        {
            var standardError = samples.GetStandardError();

            var result = new[]
            {
                (PositionValue) standardError
            };

            return result;
        }
    }
}
