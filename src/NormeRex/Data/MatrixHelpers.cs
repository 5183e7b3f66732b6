/*
 * Extension helpers that read, overwrite, copy and summarise matrices of doubles, where each
 * matrix is a sequence of positions and each position is a sequence of points. A value or a whole
 * position can be flagged, and a point may have no value. The extraction helpers report positions
 * and points by one-based index. The non-measured index lists of several matrices are intersected,
 * so only indexes empty in all of them remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Helpers;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;

namespace NormeRex.Data
{
    public static class MatrixHelpers
    {
        /// <summary>
        /// Lazily yields values position by position. By default, positions with no points or with
        /// a flag are skipped, as are valueless or flagged points. With includeUnusedAndFlagged
        /// set, nothing is dropped: an empty position gives one NaN, a valueless point gives NaN,
        /// and flagged values are yielded. For example, a position holding 5 and a valueless point
        /// gives 5 and then NaN.
        /// </summary>
        public static IEnumerable<double> GetValuesByPositions(this Matrix1D<double> matrix, IEnumerable<int> positionIndexes, bool includeUnusedAndFlagged = false)
        {
            foreach (var positionIndex in positionIndexes)
            {
                var position = matrix[positionIndex];
                if (!position.HasPoints || (position.IsFlagged && !includeUnusedAndFlagged))
                {
                    if (includeUnusedAndFlagged) yield return double.NaN;

                    continue;
                }
                foreach (var point in position)
                {
                    if (!point.HasValue || (point.IsFlagged && !includeUnusedAndFlagged))
                    {
                        if (includeUnusedAndFlagged) yield return double.NaN;

                        continue;
                    }
                    yield return point.Value;
                }
            }
        }

        /// <summary>
        /// Overwrites every existing point of each listed position without changing the point
        /// count. When hasValue is false, each point becomes Point1D.Flagged and the value and
        /// flagged arguments are ignored.
        /// </summary>
        public static void SetValueByPositions(this Matrix1D<double> matrix, IEnumerable<int> positions, double value, bool flagged = false, bool hasValue = true)
        {
            foreach (var position in positions)
            {
                for (var pointIndex = 0; pointIndex < matrix[position].Count; pointIndex++)
                {
                    matrix[position][pointIndex] = hasValue
                        ? new Point1D<double>(value, flagged)
                        : Point1D<double>.Flagged;
                }
            }
        }

        /// <summary>
        /// Note: Use this method when you want to copy all the content and leave the original matrix intact
        /// </summary>
        public static Matrix1D<double> CloneMatrix(this Matrix1D<double> matrix) =>
            new Matrix1D<double>(matrix.Select(position =>
            {
                // Each position is rebuilt from scratch. Point values are copied with their flags
                // cleared, and valueless points become Point1D.Empty.
                var clonedPosition = new Position1D<double>(Enumerable.Empty<double>());
                clonedPosition.AddRange(position.Select(point => point.HasValue
                                    ? new Point1D<double>(point.Value, false)
                                    : Point1D<double>.Empty));
                return clonedPosition;
            }).ToList());

        /// <summary>
        /// Only Endpoint and Scan have their own mapping, to Endpoint and XYZ. Any other matrix
        /// type, including values added later, falls to Kinetic.
        /// </summary>
        public static CellContentType RecognizeCellType(this global::NormeRex.Data.Xml.Matrix matrix) =>
            matrix.Type switch
            {
                MatrixType.Endpoint => CellContentType.Endpoint,
                MatrixType.Scan => CellContentType.XYZ,
                _ => CellContentType.Kinetic
            };

        /// <summary>
        /// One-dimensional points contribute Value and two-dimensional points contribute Y. Any
        /// other IMatrix implementation yields an empty sequence rather than throwing.
        /// </summary>
        public static IEnumerable<T> EnumerateValues<T>(this IMatrix<T> matrix) => matrix switch
        {
            Matrix1D<T> matrix1D => matrix1D.SelectMany(position => position).Select(point => point.Value),
            Matrix2D<T> matrix2D => matrix2D.SelectMany(position => position).Select(point => point.Y),
            _ => Enumerable.Empty<T>()
        };

        /**
         * uIndex points to position index, which is group if present
         */
        public static IEnumerable<int> ExtractNonMeasuredPositions(this IMatrix<double> matrix) => matrix
            .AsEnumerable()
            .Select((position, index) => (p: position, uIndex: index + 1)) // // Convert to one-based unit (e.g. Y100)
            .Where(item => !item.p.HasPoints || item.p.AsEnumerable().All(point => !point.HasValue))
            .Select(item => item.uIndex);

        /// <summary>
        /// Checks only the position-level flag, so a position whose individual points are flagged
        /// but which is not flagged itself is not listed.
        /// </summary>
        public static IEnumerable<int> ExtractFlaggedPositions(this IMatrix<double> matrix) => matrix
            .AsEnumerable()
            .Select((position, index) => (p: position, uIndex: index + 1)) // Convert to one-based unit (e.g. Y100)
            .Where(item => item.p.IsFlagged)
            .Select(item => item.uIndex);

        /// <summary>
        /// Every position gets a key, with an empty list when none of its points is flagged. For
        /// example, if only the third point of the second position is flagged, the result is {1:
        /// [], 2: [3], …}.
        /// </summary>
        public static Dictionary<int, List<int>> ExtractFlaggedPoints(this IMatrix<double> matrix) => matrix
            .AsEnumerable()
            .Select((position, index) => (p: position, uIndex: index + 1)) // // Convert to one-based unit (e.g. Y100)
            .ToDictionary(item => item.uIndex, item => item.p
                .AsEnumerable()
                .Select((point, pointIndex) => (point: point, uPointIndex: pointIndex + 1)) // // Convert to one-based unit (e.g. Y100)
                .Where(entry => entry.point.IsFlagged)
                .Select(entry => entry.uPointIndex).ToList());

        /// <summary>
        /// If no value qualifies, plateMin stays +Infinity and plateMax stays -Infinity. A flagged
        /// position is excluded as a whole unless includeFlagged is set.
        /// </summary>
        public static void ResolveMatrixExtremes(IMatrix<double> matrix, out double plateMin, out double plateMax,
            bool includeFlagged = false)
        {
            plateMin = double.PositiveInfinity;
            plateMax = double.NegativeInfinity;
            foreach (var plateValue in matrix
                .AsEnumerable()
                .Where(position => includeFlagged || !position.IsFlagged)
                .SelectMany(position => position.AsEnumerable())
                .Where(point => (includeFlagged || !point.IsFlagged) && point.HasValue)
                .Select(point => point.GetValue<double>()))
            {
                // The two checks are independent so that the first qualifying value sets both
                // extremes.
                if (plateValue < plateMin)
                    plateMin = plateValue;
                if (plateValue > plateMax)
                    plateMax = plateValue;
            }
        }

        /// <summary>
        /// Flattens every matrix of every container and intersects their non-measured index lists.
        /// Aggregate has no seed, so it throws InvalidOperationException when there are no
        /// matrices.
        /// </summary>
        public static IEnumerable<int> GetNonMeasuredUPositionsForMultiplex(this Containers<double> containers) =>
            containers
                .SelectMany(container => container)
                .Select(containerMatrix => containerMatrix.ExtractNonMeasuredPositions())
                .Aggregate((accumulated, next) => accumulated.Intersect(next));

        /// <summary>
        /// Returns all "Y" positions with no measurement across all the Z for any container in a multiplate
        /// </summary>
        public static IEnumerable<int> GetNonMeasuredUPositionsForMultiplate(this Containers<double> containers, int zContainerIndex) =>
            containers
                .ElementAtOrDefault(zContainerIndex)?
                .GetNonMeasuredUPositionsForMultiplate();

        /// <summary>
        /// Intersects within a single container's matrices. The public overload returns null when
        /// zContainerIndex is out of range, because ElementAtOrDefault gives null and the ?. call
        /// is skipped.
        /// </summary>
        private static IEnumerable<int> GetNonMeasuredUPositionsForMultiplate(
            this IEnumerable<IMatrix<double>> containers) =>
            containers
                .Select(containerMatrix => containerMatrix.ExtractNonMeasuredPositions())
                .Aggregate((accumulated, next) => accumulated.Intersect(next));
    }
}
