#region Using Directives
#endregion

namespace Charting
{
    /// <summary>
    /// Evenly spaced values on a linear scale.
    /// </summary>
    class LinearRange : ValueRange
    {
        private readonly double _initialValue;
        private readonly double _increment;

        /// <summary>
        /// Initializes a new instance of the <see cref="LinearRange"/> class.
        /// </summary>
        /// <param name="min">The min.</param>
        /// <param name="max">The max.</param>
        /// <param name="numOfPoints">The num of points.</param>
        public LinearRange(double min, double max, int numOfPoints)
            : base(min, max, numOfPoints)
        {
            // Steps start at Min, so with min 0, max 10 and 5 points the values are 0, 2.5, 5,
            // 7.5, 10.
            _initialValue = Min;
            // Dividing by NumOfPoints - 1 gives the gap between neighbours; a min above max gives
            // a negative step and a descending range.
            _increment = (Max - Min) / (NumOfPoints - 1);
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
            return value;
        }
    }
}
