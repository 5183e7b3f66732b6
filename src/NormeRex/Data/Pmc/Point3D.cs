using System;

namespace NormeRex.Data.Pmc
{
    /// <summary>
    /// Defines a 3-dimension, cartesian point.
    /// </summary>
    /// <typeparam name="T">The type of X, Y and Z values</typeparam>
    [Serializable]
    public class Point3D<T> : PointBase
    {
        /// <summary>
        /// Valueless and flagged, like the parameterless Point2D constructor.
        /// </summary>
        private Point3D() : base(false, true) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Point3D{T}"/> class.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        /// <param name="flagged"></param>
        public Point3D(T x, T y, T z, bool flagged = false) : base(true, flagged)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// The X and Y grid coordinates are kept while HasValue is false, so a valueless point
        /// still marks its place on the plateau.
        /// </summary>
        private Point3D(T x, T y, bool flagged = false) : base(false, flagged) { X = x; Y = y; }

        /// <summary>
        /// Gets the X value.
        /// </summary>
        public T X
        {
            get;
        }

        /// <summary>
        /// Gets the Y value.
        /// </summary>
        public T Y
        {
            get;
        }

        /// <summary>
        /// Gets the Z value.
        /// </summary>
        public T Z
        {
            get;
        }

        public override string ToString()
        {
            return IsFlagged
                ? FlaggedFriendlyString
                : !HasValue
                    ? NoValueFriendlyString
                    : $"{X};{Y};{Z}";
        }

        public static Point3D<T> CreateFlagged(T x, T y) => new Point3D<T>(x, y, true);

        /// <summary>
        /// The result is unflagged and has no value, and Z keeps its default.
        /// </summary>
        public static Point3D<T> CreateEmpty(T x, T y) => new Point3D<T>(x, y, false);
    }
}
