/*
 * Holds a confidence interval that is built only through two factories: Empty marks it as not
 * computed, and Create stores a center with both bounds and marks it computed. The private
 * constructor and private setters mean no outside code can change an instance once it is made.
 */
namespace NormeRex.CurveFits.Data
{
    public class ConfidenceInterval
    {
        private ConfidenceInterval()
        {
        }

        public bool IsComputed
        {
            get => _isComputed;
            private set => _isComputed = value;
        }

        public double Center
        {
            get => _center;
            private set => _center = value;
        }

        public double UpperBound
        {
            get => _upperBound;
            private set => _upperBound = value;
        }

        public double LowerBound
        {
            get => _lowerBound;
            private set => _lowerBound = value;
        }

        private bool _isComputed;
        private double _center;
        private double _upperBound;
        private double _lowerBound;

        /// <summary>
        /// Center and both bounds stay at 0 on an empty interval, so check IsComputed before
        /// reading them.
        /// </summary>
        public static ConfidenceInterval Empty()
        {
            return new ConfidenceInterval
            {
                IsComputed = false
            };
        }

        /// <summary>
        /// Parameters come in the order center, upper, lower, and they are stored as given with no
        /// check that lower ≤ center ≤ upper.
        /// </summary>
        public static ConfidenceInterval Create(double center, double upperBound, double lowerBound)
        {
            return new ConfidenceInterval
            {
                IsComputed = true,
                Center = center,
                UpperBound = upperBound,
                LowerBound = lowerBound
            };
        }
    }
}
