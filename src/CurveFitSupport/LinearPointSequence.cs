/*
 * Produces evenly spaced values from Min to Max by adding a fixed step; for 0 to 10 with 5 points
 * the step is (10 - 0) / 4 = 2.5, giving 0, 2.5, 5, 7.5, 10.
 */
namespace CurveFitSupport
{
    internal class LinearPointSequence : PointSequence
    {
        private readonly double initialValue;
        private readonly double increment;

        public LinearPointSequence(double min, double max, int numOfPoints)
            : base(min, max, numOfPoints)
        {
            initialValue = Min;
            increment = (Max - Min) / (NumOfPoints - 1);
        }

        protected override double InitialValue => initialValue;

        protected override double Increment => increment;

        protected override double Transform(double value)
        {
            return value;
        }
    }
}
