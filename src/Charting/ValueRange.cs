#region Using Directives
using System;
using System.Collections.Generic;
#endregion

namespace Charting
{
    /// <summary>
    /// Yields NumOfPoints values from Min to Max, with the endpoints returned exactly and interior
    /// points built by stepping in the subclass's scale and mapping back.
    /// </summary>
    abstract class ValueRange
    {
        /// <summary>
        /// Gets the initial value.
        /// </summary>
        /// <value>The initial value.</value>
        protected abstract double InitialValue { get; }

        /// <summary>
        /// Gets the increment value.
        /// </summary>
        /// <value>The increment value.</value>
        protected abstract double Increment { get; }

        /// <summary>
        /// Maps the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        protected abstract double MapValue(double value);

        /// <summary>
        /// Initializes a new instance of the <see cref="ValueRange"/> class.
        /// </summary>
        /// <param name="min">The min.</param>
        /// <param name="max">The max.</param>
        /// <param name="numOfPoints">The num of points.</param>
        protected ValueRange(double min, double max, int numOfPoints)
        {
            // At least two points are needed because Min and Max are always yielded, and
            // subclasses divide by NumOfPoints - 1.
            if (numOfPoints < 2)
            {
                throw new ArgumentException("The range cannot be less than 2");
            }

            Min = min;
            Max = max;
            NumOfPoints = numOfPoints;
        }

        /// <summary>
        /// Gets the min.
        /// </summary>
        /// <value>The min.</value>
        protected double Min { get; private set; }

        /// <summary>
        /// Gets the max.
        /// </summary>
        /// <value>The max.</value>
        protected double Max { get; private set; }

        /// <summary>
        /// Gets the num of points.
        /// </summary>
        /// <value>The num of points.</value>
        protected int NumOfPoints { get; private set; }

        /// <summary>
        /// Gets the values.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<double> GetValues()
        {
            // Min and Max are yielded as given rather than recomputed, so accumulated rounding in
            // the steps never shifts the endpoints.
            yield return Min;
            var value = InitialValue;
            // Runs NumOfPoints - 2 times, producing only the interior points; with two points
            // nothing is generated between the endpoints.
            for (int i = 1; i < NumOfPoints -1; ++i)
            {
                // The step is added before mapping, so the first interior point is one increment
                // past InitialValue.
                value += Increment;
                yield return MapValue(value);
            }
            yield return Max;
        }
    }
}
