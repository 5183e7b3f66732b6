using System;

namespace NormeRex.Data.Pmc
{
    /// <summary>
    /// Defines a 1-dimension point.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [Serializable]
    public class Point1D<T> : PointBase
    {
        /// <summary>
        /// These shared instances are immutable, so the same object can be handed out wherever an
        /// empty or flagged point is needed.
        /// </summary>
        private static readonly Point1D<T> EmptyPoint = new Point1D<T>(false);
        private static readonly Point1D<T> FlaggedPoint = new Point1D<T>(true);

        /// <summary>
        /// Valueless constructor: HasValue is false and Value keeps its default.
        /// </summary>
        private Point1D(bool isFlagged = false) : base(false, isFlagged) { }

        public Point1D(T value, bool isFlagged = false) : base(true, isFlagged)
        {
            Value = value;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        public T Value
        {
            get;
        }

        public override string ToString()
        {
            // The flag wins over the value, so a flagged point with a value still prints
            // "Flagged".
            return IsFlagged
                ? FlaggedFriendlyString
                : !HasValue
                    ? NoValueFriendlyString
                    : $"{Value}";
        }

        /// <summary>
        /// Gets the singleton of a flagged <see cref="Point1D{T}"/>.
        /// </summary>
        public static Point1D<T> Flagged => FlaggedPoint;
        /// <summary>
        /// Gets the singleton of an empty <see cref="Point1D{T}"/>.
        /// </summary>
        public static Point1D<T> Empty => EmptyPoint;
    }
}
