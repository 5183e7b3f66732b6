/*
 * Column whose function returns every element of the sample values as an array, rather than a
 * single summary value.
 */
using System;
using System.Linq;

namespace NormeRex.Analysis.SampleTable
{
    public class ReplicatesColumn : MatrixFunctionColumnBase
    {
        public ReplicatesColumn()
            : base(Func)
        {

        }

        private static IPositionValue[] Func(ISampleValues samples)
        {
            return samples.ToArray();
        }
    }
}
