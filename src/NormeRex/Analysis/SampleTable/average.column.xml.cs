/*
 * Column whose matrix function returns a single value, the sample average. It is converted to a
 * PositionValue and handed to the base class as its function.
 */
using System;

namespace NormeRex.Analysis.SampleTable
{
    public class AverageColumn : MatrixFunctionColumnBase
    {
        public AverageColumn()
            : base(Func)
        {

        }

        private static IPositionValue[] Func(ISampleValues samples)
        {
            var result = new IPositionValue[]
            {
                (PositionValue) samples.GetAverage()
            };

            return result;
        }
    }
}
