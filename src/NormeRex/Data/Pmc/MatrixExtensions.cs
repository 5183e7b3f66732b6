/*
 * Extension methods that read, edit, copy and blank out grids of measurement positions, working
 * only on the concrete one-, two- and three-dimensional grid types; any other grid implementation
 * gets a NotSupportedException. The editing helpers change a single position or point in place, by
 * position index and point index. The cloning and blanking helpers build new grids instead. All
 * cloning paths end in the private ClonePosition and CreatePosition pair, which rebuild each
 * position from a new sequence of points and then set the position's own flag. Overloads without a
 * T parameter fix the value type to double and forward to the generic versions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Data.Pmc
{
    public static class MatrixExtensions
    {
        /// <summary>
        /// Field data is held in one-dimensional grids of text, one point per field.
        /// </summary>
        public static IEnumerable<Position1D<string>> ToPositionsOfFields(this IMatrix<string> matrix)
        {
            // Only one-dimensional grids are accepted. The grid is returned as it is, since it
            // already enumerates its positions.
            if (matrix is Matrix1D<string> matrix1d)
            {
                return matrix1d;
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// The x values (e.g. the read times of a kinetic) of the first position that holds
        /// points; null where the grid carries no x values or no position holds points.
        /// </summary>
        public static double[] ResolveXAxisValues(this IMatrix<double> matrix)
        {
            if (matrix is Matrix2D<double> matrix2d)
            {
                // The first position whose HasPoints is true supplies the x values, one per point
                // and in point order. The null-conditional operator makes the result null when no
                // position qualifies, instead of throwing.
                return matrix2d.FirstOrDefault(position => position.HasPoints)?.Select(point => point.X).ToArray();
            }

            return null;
        }

        public static void SetEmptyPosition<TMatrix>(this TMatrix matrix, int positionIndex) where TMatrix : IMatrix<double>
        {
            // The position at positionIndex is replaced with the Empty value of the matching
            // position type. Any other grid type throws.
            if(matrix is Matrix1D<double> matrix1d)
            {
                matrix1d[positionIndex] = Position1D<double>.Empty;
            }
            else if(matrix is Matrix2D<double> matrix2d)
            {
                matrix2d[positionIndex] = Position2D<double>.Empty;
            }
            else if (matrix is Matrix3D<double> matrix3d)
            {
                matrix3d[positionIndex] = Position3D<double>.Empty;
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Adds one placeholder point at the end of the position. One-dimensional grids get a
        /// flagged point, while two-dimensional grids get an empty point. Three-dimensional grids
        /// are not handled here and throw NotSupportedException.
        /// </summary>
        public static void AppendPointToKineticPosition<TMatrix>(this TMatrix matrix, int positionIndex) where TMatrix : IMatrix<double>
        {
            matrix.AppendPointToKineticPosition<TMatrix, double>(positionIndex);
        }

        public static void AppendPointToKineticPosition<TMatrix, T>(this TMatrix matrix, int positionIndex) where TMatrix : IMatrix<T>
        {
            if (matrix is Matrix1D<T> matrix1d)
            {
                matrix1d[positionIndex].Add(Point1D<T>.Flagged);
            }
            else if (matrix is Matrix2D<T> matrix2d)
            {
                matrix2d[positionIndex].Add(Point2D<T>.Empty);
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        public static void AppendPointToKineticPosition<TMatrix, T>(this TMatrix matrix, int positionIndex, T x, T y, bool isFlagged = false) where TMatrix : IMatrix<T>
        {
            // A one-dimensional point holds only a y value, so x is ignored for one-dimensional
            // grids. Two-dimensional points keep both x and y.
            if (matrix is Matrix1D<T> matrix1d)
            {
                matrix1d[positionIndex].Add(new Point1D<T>(y, isFlagged));
            }
            else if (matrix is Matrix2D<T> matrix2d)
            {
                matrix2d[positionIndex].Add(new Point2D<T>(x, y, isFlagged));
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        public static void FlagKineticPoint<TMatrix>(this TMatrix matrix, int positionIndex, int pointIndex) where TMatrix : IMatrix<double>
        {
            matrix.FlagKineticPoint<TMatrix, double>(positionIndex, pointIndex);
        }

        /// <summary>
        /// The point at pointIndex is overwritten rather than marked, so its value is lost.
        /// One-dimensional grids store Point1D.Flagged there, and two-dimensional grids store
        /// Point2D.Empty. Three-dimensional grids throw.
        /// </summary>
        public static void FlagKineticPoint<TMatrix, T>(this TMatrix matrix, int positionIndex, int pointIndex) where TMatrix : IMatrix<T>
        {
            if (matrix is Matrix1D<T> matrix1d)
            {
                matrix1d[positionIndex][pointIndex] = Point1D<T>.Flagged;
            }
            else if (matrix is Matrix2D<T> matrix2d)
            {
                matrix2d[positionIndex][pointIndex] = Point2D<T>.Empty;
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Overwrites an existing point rather than appending one, so pointIndex must already exist
        /// in the position. As with appending, x is ignored for one-dimensional grids.
        /// </summary>
        public static void UpdatePointInKineticPosition<TMatrix, T>(this TMatrix matrix, int positionIndex, int pointIndex, T x, T y, bool isFlagged = false) where TMatrix : IMatrix<T>
        {
            if (matrix is Matrix1D<T> matrix1d)
            {
                matrix1d[positionIndex][pointIndex] = new Point1D<T>(y, isFlagged);
            }
            else if (matrix is Matrix2D<T> matrix2d)
            {
                matrix2d[positionIndex][pointIndex] = new Point2D<T>(x, y, isFlagged);
            }
            else
            {
                throw new NotSupportedException();
            }
        }
        
        /// <summary>
        /// Checks the index against NumPositions before indexing the list. An index that is
        /// negative or equal to or above that count throws InvalidOperationException instead of the
        /// list's own out-of-range exception. For example, with 96 positions, valid indexes run
        /// from 0 through 95.
        /// </summary>
        internal static TPosition GetPosition<TList, TPosition>(this TList position, int index) where TList : List<TPosition>, IMatrix where TPosition : IPosition
        {
            if(index < 0 || index >= position.NumPositions)
            {
                throw new InvalidOperationException("The provided index is outside the range of valid position indexes.");
            }

            return position[index];
        }

        public static TMatrix CloneMatrix<TMatrix>(this TMatrix matrix) where TMatrix : IMatrix<double>
        {
            return matrix.CloneMatrix<TMatrix, double>();
        }

        public static TMatrix CloneMatrix<TMatrix, T>(this TMatrix matrix) where TMatrix : IMatrix<T>
        {
            // The cast back to TMatrix works because the internal clone always returns the same
            // concrete grid type it was given.
            return (TMatrix)matrix.CloneMatrixInternal<T>();
        }

        /// <summary>
        /// A full copy: each position is rebuilt with copies of its points, keeping every point's
        /// flag and the position's own flag. Three-dimensional grids also carry their position
        /// width, height and units into the copy.
        /// </summary>
        private static IMatrix<T> CloneMatrixInternal<T>(this IMatrix<T> matrix)
        {
            if(matrix is Matrix1D<T> matrix1d)
            {
                return new Matrix1D<T>(matrix1d.Select(p => ClonePosition<Position1D<T>, T>(p)));
            }
            else if(matrix is Matrix2D<T> matrix2d)
            {
                return new Matrix2D<T>(matrix2d.Select(p => ClonePosition<Position2D<T>, T>(p)));
            }
            else if (matrix is Matrix3D<T> matrix3d)
            {
                return new Matrix3D<T>(matrix3d.Select(p => ClonePosition<Position3D<T>, T>(p)), matrix3d.PositionWidth, matrix3d.PositionHeight, matrix3d.PositionUnits);
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        public static TMatrix CloneMatrixWithEmptyPoints<TMatrix>(this TMatrix matrix) where TMatrix : IMatrix<double>
        {
            return matrix.CloneMatrixWithEmptyPoints<TMatrix, double>();
        }

        public static TMatrix CloneMatrixWithEmptyPoints<TMatrix, T>(this TMatrix matrix) where TMatrix : IMatrix<T>
        {
            return (TMatrix)matrix.CloneMatrixWithEmptyPointsInternal<T>();
        }

        /// <summary>
        /// Keeps the number of positions and the number of points in each position. Every point is
        /// replaced by an empty point of the same kind, and every position's flag ends up false.
        /// </summary>
        private static IMatrix<T> CloneMatrixWithEmptyPointsInternal<T>(this IMatrix<T> matrix)
        {
            if (matrix is Matrix1D<T> matrix1d)
            {
                return matrix1d.CloneMatrix1DWithEmptyPoints();
            }
            else if (matrix is Matrix2D<T> matrix2d)
            {
                return matrix2d.CloneMatrix2DWithEmptyPoints();
            }
            else if (matrix is Matrix3D<T> matrix3d)
            {
                return matrix3d.CloneMatrix3DWithEmptyPoints();
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        private static Matrix1D<T> CloneMatrix1DWithEmptyPoints<T>(this Matrix1D<T> matrix)
        {
            return new Matrix1D<T>(matrix.Select(p => ClonePositionWithEmptyPoints<Position1D<T>, T>(p)));
        }

        private static Matrix2D<T> CloneMatrix2DWithEmptyPoints<T>(this Matrix2D<T> matrix)
        {
            return new Matrix2D<T>(matrix.Select(p => ClonePositionWithEmptyPoints<Position2D<T>, T>(p)));
        }

        private static Matrix3D<T> CloneMatrix3DWithEmptyPoints<T>(this Matrix3D<T> matrix)
        {
            return new Matrix3D<T>(matrix.Select(p => ClonePositionWithEmptyPoints<Position3D<T>, T>(p)), matrix.PositionWidth, matrix.PositionHeight, matrix.PositionUnits);
        }

        /// <summary>
        /// Only a double overload exists here. Like the empty-points clone, it keeps the shape of
        /// every position, but each point becomes a flagged point instead. Position flags end up
        /// false.
        /// </summary>
        public static TMatrix CloneMatrixWithFlaggedPoints<TMatrix>(this TMatrix matrix) where TMatrix : IMatrix<double>
        {
            return (TMatrix)matrix.CloneMatrixWithFlaggedPointsInternal<double>();
        }

        private static IMatrix<T> CloneMatrixWithFlaggedPointsInternal<T>(this IMatrix<T> matrix)
        {
            if(matrix is Matrix1D<T> matrix1d)
            {
                return matrix1d.CloneMatrix1DWithFlaggedPoints();
            }
            else if (matrix is Matrix2D<T> matrix2d)
            {
                return matrix2d.CloneMatrix2DWithFlaggedPoints();
            }
            else if (matrix is Matrix3D<T> matrix3d)
            {
                return matrix3d.CloneMatrix3DWithFlaggedPoints();
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        private static Matrix1D<T> CloneMatrix1DWithFlaggedPoints<T>(this Matrix1D<T> matrix)
        {
            return new Matrix1D<T>(matrix.Select(p => ClonePositionWithFlaggedPoints<Position1D<T>, T>(p)));
        }

        private static Matrix2D<T> CloneMatrix2DWithFlaggedPoints<T>(this Matrix2D<T> matrix)
        {
            return new Matrix2D<T>(matrix.Select(p => ClonePositionWithFlaggedPoints<Position2D<T>, T>(p)));
        }

        private static Matrix3D<T> CloneMatrix3DWithFlaggedPoints<T>(this Matrix3D<T> matrix)
        {
            // Position width, height and units are passed on so the flagged copy keeps the
            // geometry of the source grid.
            return new Matrix3D<T>(matrix.Select(p => ClonePositionWithFlaggedPoints<Position3D<T>, T>(p)), matrix.PositionWidth, matrix.PositionHeight, matrix.PositionUnits);
        }

        public static TMatrix GetEmptyMatrix<TMatrix>(this TMatrix original) where TMatrix : IMatrix<double>
        {
            return original.GetEmptyMatrix<TMatrix, double>(false);
        }

        public static TMatrix GetFlaggedMatrix<TMatrix>(this TMatrix original) where TMatrix : IMatrix<double>
        {
            return original.GetEmptyMatrix<TMatrix, double>(true);
        }

        /// <summary>
        /// Builds a grid of the same type with the same number of positions, but every position is
        /// empty and holds no points. flagPositions sets IsFlagged on each new position. For
        /// example, GetFlaggedMatrix on a two-dimensional grid with 3 positions gives a
        /// two-dimensional grid of 3 empty positions, each with IsFlagged true.
        /// </summary>
        public static TMatrix GetEmptyMatrix<TMatrix, T>(this TMatrix original, bool flagPositions) where TMatrix : IMatrix<T>
        {
            // Sets the position's flag and returns the same position, so it can be used directly
            // as a Select projection.
            TPosition ApplyFlag<TPosition>(TPosition position) where TPosition : IPosition
            {
                position.IsFlagged = flagPositions;
                return position;
            }

            IMatrix<T> returnMatrix;
            if(original is Matrix1D<T> matrix1d)
            {
                // The first Select discards the source position and only keeps the count. The
                // second Select applies the flag.
                returnMatrix = new Matrix1D<T>(matrix1d.Select(p => Position1D<T>.Empty).Select(ApplyFlag<Position1D<T>>));
            }
            else if(original is Matrix2D<T> matrix2d)
            {
                returnMatrix = new Matrix2D<T>(matrix2d.Select(p => Position2D<T>.Empty).Select(ApplyFlag<Position2D<T>>));
            }
            else if(original is Matrix3D<T> matrix3d)
            {
                returnMatrix = new Matrix3D<T>(matrix3d.Select(p => Position3D<T>.Empty).Select(ApplyFlag<Position3D<T>>), matrix3d.PositionWidth, matrix3d.PositionHeight, matrix3d.PositionUnits);
            }
            else
            {
                throw new NotSupportedException();
            }

            return (TMatrix)returnMatrix;
        }

        public static Matrix1D<double> GetEmptyEndpointMatrix<TMatrix>(this TMatrix original) where TMatrix : IMatrix<double>
        {
            return original.GetEmptyEndpointMatrix<TMatrix, double>(false);
        }

        public static Matrix1D<double> GetFlaggedEndpointMatrix<TMatrix>(this TMatrix original) where TMatrix : IMatrix<double>
        {
            return original.GetEmptyEndpointMatrix<TMatrix, double>(true);
        }

        /// <summary>
        /// Always returns a one-dimensional grid, whatever the dimension of the input. It has one
        /// empty position per source position, so only NumPositions is read from the original. For
        /// example, a three-dimensional grid with 384 positions gives 384 empty one-dimensional
        /// positions, each flagged according to flagPositions.
        /// </summary>
        public static Matrix1D<T> GetEmptyEndpointMatrix<TMatrix, T>(this TMatrix original, bool flagPositions) where TMatrix : IMatrix<T>
        {
            return new Matrix1D<T>(Enumerable.Range(0, original.NumPositions).Select(i =>
            {
                Position1D<T> position = Position1D<T>.Empty;
                position.IsFlagged = flagPositions;

                return position;
            }));
        }

        /// <summary>
        /// Unlike the empty endpoint grid, each position here holds exactly one point,
        /// Point1D.Flagged. The position's own flag is left to the constructor.
        /// </summary>
        public static Matrix1D<double> GetFlaggedPointsEndpointMatrix<TMatrix>(this TMatrix original) where TMatrix : IMatrix<double>
        {
            return new Matrix1D<double>(Enumerable.Range(0, original.NumPositions).Select(i =>
            {
                return new Position1D<double>(Point1D<double>.Flagged);
            }));
        }

        private static TPosition ClonePositionWithEmptyPoints<TPosition, T>(TPosition position) where TPosition : IPosition
        {
            return ClonePosition<TPosition, T>(position, true, false);
        }

        private static TPosition ClonePositionWithFlaggedPoints<TPosition, T>(TPosition position) where TPosition : IPosition
        {
            return ClonePosition<TPosition, T>(position, true, true);
        }

        private static TPosition ClonePosition<TPosition, T>(TPosition position) where TPosition : IPosition
        {
            return ClonePosition<TPosition, T>(position, false, false);
        }

        /// <summary>
        /// The two booleans choose one of three results. With (false, false), every point is copied
        /// with its own flag and the position keeps its flag. With (true, false), every point
        /// becomes empty of the same kind. With (true, true), every point becomes flagged. Whenever
        /// points are replaced, the new position's flag is false.
        /// </summary>
        private static TPosition ClonePosition<TPosition, T>(TPosition position, bool replacePoints, bool flagAllPoints) where TPosition : IPosition
        {
            // Makes a replacement point from the source point's kind, either empty or flagged
            // depending on flagAllPoints. The source point's value is not used.
            PointBase ClonePoint(PointBase point)
            {
                if (!flagAllPoints)
                {
                    return PointExtensions.CreateEmpty(point);
                }

                return PointExtensions.CreateFlagged(point);
            }

            // Despite its name, this yields empty points when flagAllPoints is false, because it
            // goes through ClonePoint.
            IEnumerable<PointBase> GetFlaggedPoints(IPosition source)
            {
                return source.AsEnumerable().Select(ClonePoint);
            }

            IEnumerable<PointBase> ClonePointsWithFlags(IPosition source)
            {
                // Passes each point's own IsFlagged so the copy keeps the flag it had.
                return source.AsEnumerable().Select(point => PointExtensions.CloneWithFlaggedStatus(point, point.IsFlagged));
            }

            IEnumerable<PointBase> points = replacePoints ? GetFlaggedPoints(position) : ClonePointsWithFlags(position);
            // A replaced position starts unflagged. A plain copy keeps the source position's flag.
            bool isFlagged = !replacePoints && position.IsFlagged;

            return CreatePosition<TPosition, T>(position, points, isFlagged);
        }

        /// <summary>
        /// Picks the position type from the runtime type of the source position. The matching point
        /// type comes from that choice, so the points must be of the same kind as the source
        /// position's points.
        /// </summary>
        private static TPosition CreatePosition<TPosition, T>(TPosition position, IEnumerable<PointBase> points, bool isFlagged)
        {
            IEnumerable<TPoint> CastPoints<TPoint>()
            {
                // Cast is lazy, so a point of another kind only throws InvalidCastException when
                // the sequence is enumerated, not here.
                return points.Cast<TPoint>();
            }

            IPosition newPosition;
            if (position is Position1D<T>)
            {
                newPosition = new Position1D<T>(CastPoints<Point1D<T>>());
            }
            else if (position is Position2D<T>)
            {
                newPosition = new Position2D<T>(CastPoints<Point2D<T>>());
            }
            else if (position is Position3D<T>)
            {
                newPosition = new Position3D<T>(CastPoints<Point3D<T>>());
            }
            else
            {
                throw new NotSupportedException();
            }

            // The flag is set after construction, so it overrides whatever flag the constructor
            // gave the new position.
            newPosition.IsFlagged = isFlagged;
            return (TPosition)newPosition;
        }
    }
}
