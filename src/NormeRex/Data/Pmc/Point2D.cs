using System;

namespace NormeRex.Data.Pmc
{
    /// <summary>
    /// Defines a 2-dimension point.
    /// </summary>
    /// <typeparam name="T">The type of the X and Y values.</typeparam>
    [Serializable]
    public class Point2D<T> : PointBase
    {
        /// <summary>
        /// The parameterless form is both valueless and flagged, so Empty prints "Flagged" rather
        /// than "N/A".
        /// </summary>
        private Point2D() : base(false, true) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Point2D{T}"/> class.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="flagged"></param>
        /// <param name="isEmpty">True for a point that holds no reading (its values are kept, HasValue is false).</param>
        public Point2D(T x, T y, bool flagged = false, bool isEmpty = false) : base(!isEmpty, flagged)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Gets the X value.
        /// </summary>
        public T X
        {
            get;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        public T Y
        {
            get;
        }

        public override string ToString()
        {
            return IsFlagged
                ? FlaggedFriendlyString
                : !HasValue
                    ? NoValueFriendlyString
                    : $"{X};{Y}";
        }

        public static Point2D<T> Create(T x, T y, bool flagged = false) => new Point2D<T>(x, y, flagged);

        /// <summary>
        /// Each call returns a new instance, unlike the shared Point1D singletons.
        /// </summary>
        public static Point2D<T> Empty => new Point2D<T>();
    }
}
