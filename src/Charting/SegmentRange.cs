using System;

namespace Charting
{
    /// <summary>
    /// One-dimensional segment range.
    /// </summary>
    internal readonly struct SegmentRange
    {
        #region constructor
        /// <summary>
        /// Initializes an instance.
        /// </summary>
        public SegmentRange()
        {
            // The parameterless constructor gives an unspecified range; Min and Max read 0.0 but
            // GetLength throws.
            this._isSpecified = false;
            this._min = this._max = 0.0;
        }

        /// <summary>
        /// Initializes an instance.
        /// </summary>
        /// <param name="min">Minimum value.</param>
        /// <param name="max">Maximum value.</param>
        public SegmentRange(double min, double max)
        {
            this._min = min;
            this._max = max;
            // Any two values mark the range as specified, including min greater than max.
            this._isSpecified = true;
        }
        #endregion

        #region public properties

        /// <summary>
        /// Is specified flag.
        /// </summary>
        public bool IsSpecified
        {
            get
            {
                return this._isSpecified;
            }
        }

        /// <summary>
        /// Minimum value.
        /// </summary>
        public double Min
        {
            get
            {
                return this._min;
            }
        }

        /// <summary>
        /// Maximum value.
        /// </summary>
        public double Max
        {
            get
            {
                return this._max;
            }
        }
        #endregion

        #region public methods

        /// <summary>
        /// Calculates length of the range.
        /// </summary>
        /// <returns>Calculated length.</returns>
        public double GetLength()
        {
            // Requesting the length of an unspecified range throws instead of returning 0.
            if (!this.IsSpecified)
            {
                throw new InvalidOperationException("The segment range is not specified.");
            }
            // The absolute value makes the length independent of order: min 5 and max 2 give
            // length 3.
            return Math.Abs(this.Max - this.Min);
        }

        #endregion

        #region Private fields

        private readonly bool _isSpecified;
        private readonly double _min;
        private readonly double _max;

        #endregion
    }
}
