using System;

namespace NormeRex.Data.Pmc
{
    /// <summary>
    /// Provides extension methods for points.
    /// </summary>
    public static class PointExtensions
    {
        /// <summary>
        /// Only double and string 1D points and double 2D and 3D points are handled; any other
        /// closed type throws NotSupportedException.
        /// </summary>
        public static PointBase CreateEmpty(this PointBase original)
        {
            switch (original)
            {
                case Point1D<double> p1d:
                    return Point1D<double>.Empty;
                case Point1D<string> ps:
                    return Point1D<string>.Empty;
                case Point2D<double> p2:
                    return Point2D<double>.Empty;
                case Point3D<double> p3d:
                    // A 3D point keeps its X and Y so it stays at the same plateau slot.
                    return Point3D<double>.CreateEmpty(p3d.X, p3d.Y);
                default:
                    throw new NotSupportedException("This point type is not supported.");
            }
        }

        /// <summary>
        /// Creates a new instance of <typeparamref name="T"/> that is flagged.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="original"></param>
        /// <returns></returns>
        public static T CreateFlagged<T>(this T original) where T : PointBase
        {
            switch (original)
            {
                case Point1D<double> p1d:
                    return (T)(object)Point1D<double>.Flagged;
                case Point1D<string> prs:
                    return (T)(object)Point1D<string>.Flagged;
                case Point2D<double> p2:
                    // The 2D case returns Empty, which is already flagged through the
                    // parameterless constructor.
                    return (T)(object)Point2D<double>.Empty;
                case Point3D<double> p3d:
                    return (T)(object)Point3D<double>.CreateFlagged(p3d.X, p3d.Y);
                default:
                    throw new NotSupportedException("This point type is not supported.");
            }
        }

        /// <summary>
        /// Creates a new instance of <typeparamref name="T"/> that is not flagged.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="original"></param>
        /// <returns></returns>
        public static T Clone<T>(this T original) where T : PointBase
        {
            return original.CloneWithFlaggedStatus(false);
        }

        /// <summary>
        /// Creates a new instance of <typeparamref name="T"/> with the specified flagged value.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="original"></param>
        /// <param name="isFlagged"></param>
        /// <returns></returns>
        public static T CloneWithFlaggedStatus<T>(this T original, bool isFlagged) where T : PointBase
        {
            switch (original)
            {
                case Point1D<double> p1d:
                    // A valueless source maps to the shared Empty instance, so the requested flag
                    // is dropped for it.
                    return (T)(object)(p1d.HasValue ? new Point1D<double>(p1d.Value, isFlagged) : Point1D<double>.Empty);
                case Point1D<string> prs:
                    return (T)(object)(prs.HasValue ? new Point1D<string>(prs.Value, isFlagged) : Point1D<string>.Empty);
                case Point2D<double> p2:
                    return (T)(object)(p2.HasValue ? new Point2D<double>(p2.X, p2.Y, isFlagged) : Point2D<double>.Empty);
                case Point3D<double> p3d:
                    // A valueless 3D point keeps X and Y but always comes back unflagged.
                    return (T)(object)(p3d.HasValue ? new Point3D<double>(p3d.X, p3d.Y, p3d.Z, isFlagged) : Point3D<double>.CreateEmpty(p3d.X, p3d.Y));
                default:
                    throw new NotSupportedException("This point type is not supported.");
            }
        }

        /// <summary>
        /// Creates a new instance of <see cref="PointBase"/> with the new value.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="original"></param>
        /// <param name="newValue"></param>
        /// <returns></returns>
        public static PointBase CloneWithNewValue<T>(this PointBase original, T newValue)
        {
            // The match is on the exact T, so a double point given an int value falls through and
            // throws. The new value replaces the last coordinate, Y for 2D and Z for 3D, and the
            // flag is kept.
            switch (original)
            {
                case Point1D<T> p1d:
                    return new Point1D<T>(newValue, p1d.IsFlagged);
                case Point2D<T> p2d:
                    return new Point2D<T>(p2d.X, newValue, p2d.IsFlagged);
                case Point3D<T> p3d:
                    return new Point3D<T>(p3d.X, p3d.Y, newValue, p3d.IsFlagged);
                default:
                    throw new NotSupportedException("This point type is not supported.");
            }
        }
    }
}
