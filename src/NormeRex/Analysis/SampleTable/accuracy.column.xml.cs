/*
 * Column whose matrix function reports a single value for a sample set, its accuracy. The value is
 * cast to PositionValue and passed to the base class.
 */
namespace NormeRex.Analysis.SampleTable
{
    public class AccuracyColumn : MatrixFunctionColumnBase
    {
        public AccuracyColumn()
            : base(Func)
        {

        }

        private static IPositionValue[] Func(ISampleValues samples)
        {
            var accuracy = samples.GetAccuracy();

            var result = new IPositionValue[]
            {
                (PositionValue) accuracy
            };

            return result;
        }
    }
}
