/*
 * Static helpers for matrices whose positions hold 1D or 2D double points, where any position or
 * point may carry a flag. The PerformForEachPosition overloads fill a new empty clone from a
 * per-point calculator and report which position indexes ended up flagged. CopyValuesFromMatrix,
 * and AddExcludedResults on top of it, write values for chosen positions back into an existing
 * matrix, optionally marking them flagged. The remaining factories and appenders take dynamic
 * arguments and decide at runtime whether the matrix is a Matrix1D<double>; anything else is
 * handled as 2D.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;

namespace NormeRex.MatrixTransform.Analysis.Helpers {
    public static class MatrixHelper {
        /// <summary>
        /// Keeps only points that have a value and are not flagged. A 1D point gets as X the number
        /// of points kept so far, so X counts kept points, not original indexes: values [5,
        /// flagged, 7] become (0,5) and (1,7).
        /// </summary>
        public static List<Point2D<double>> GetPositionPoints(dynamic position) {
            var positionPoints = new List<Point2D<double>>();
            foreach (var points in position) {
                if ((points.HasValue && !points.IsFlagged)) {
                    if (points is Point1D<double>) {
                        positionPoints.Add(new Point2D<double>(positionPoints.Count, points.Value));
                    } else if (points is Point2D<double>) {
                        positionPoints.Add(new Point2D<double>(points.X, points.Y));
                    }
                }
            }
            return positionPoints;
        }

        /// <summary>
        /// Leaves the source matrix untouched and fills only the listed positions of an empty
        /// clone. The out list gets each position index that is flagged as a whole, has a flagged
        /// input point, or receives a flagged calculator result.
        /// </summary>
        public static Matrix1D<double> PerformForEachPosition(this Matrix1D<double> matrix, IEnumerable<int> positions, Func<int, Point1D<double>, Point1D<double>> calculator, out List<int> flaggedPositionsNums) {
            var newMatrix = matrix.CloneAsEmptyMatrix();
            flaggedPositionsNums = new List<int>();

            foreach (var i in  positions) {
                // A flagged position is copied as a flag only, and none of its points reach the
                // calculator.
                if (matrix[i].IsFlagged) {
                    flaggedPositionsNums.Add(i);
                    newMatrix[i].IsFlagged = true;

                    continue;
                }

                for (int j = 0; j < matrix[i].Count; j++) {
                    if (matrix[i][j].IsFlagged) {
                        newMatrix[i][j] = Point1D<double>.Flagged;

                        // The Contains check keeps an index from being listed twice when several
                        // points of one position are flagged.
                        if (!flaggedPositionsNums.Contains(i))
                            flaggedPositionsNums.Add(i);
                    } else {
                        newMatrix[i][j] = calculator(i, matrix[i][j]);

                        // The calculator can flag its own result, and that also counts the
                        // position as flagged.
                        if (newMatrix[i][j].IsFlagged && !flaggedPositionsNums.Contains(i))
                            flaggedPositionsNums.Add(i);
                    }
                }
            }

            return newMatrix;
        }

        /// <summary>
        /// Mutates and returns the same matrix. Positions not listed keep their contents, and
        /// target points past the source's point count are neither removed nor changed.
        /// </summary>
        public static Matrix1D<double> CopyValuesFromMatrix(this Matrix1D<double> matrix,
            Matrix1D<double> valuesToCopyMatrix, IEnumerable<int> positions, bool markFlagged,
            List<int> flaggedPositionIndexes = null) {
            foreach (var i in positions) {
                // A flagged source position flags the target position and copies none of its
                // points.
                if (valuesToCopyMatrix[i].IsFlagged) {
                    matrix[i].IsFlagged = true;
                    continue;
                }

                for (int j = 0; j < valuesToCopyMatrix[i].Count; j++) {
                    Point1D<double> point;
                    //null value => flagged
                    if (valuesToCopyMatrix[i][j].IsFlagged || !valuesToCopyMatrix[i][j].HasValue)
                        point = Point1D<double>.Flagged;
                    else
                        point = new Point1D<double>(valuesToCopyMatrix[i][j].Value, valuesToCopyMatrix[i][j].IsFlagged | markFlagged);

                    // If the target position is shorter, the point is appended. With a 2-point
                    // target and a 3-point source, points 0 and 1 are overwritten and point 2 is
                    // added.
                    if (j >= matrix[i].Count) {
                        matrix[i].Add(point);
                    } else {
                        matrix[i][j] = point;
                    }
                }

                // This explicit list can flag a position after its points are copied, which is how
                // PerformForEachPosition results can be carried over.
                if (flaggedPositionIndexes != null && flaggedPositionIndexes.Contains(i))
                    matrix[i].IsFlagged = true;
            }

            return matrix;
        }

        /// <summary>
        /// Works like the 1D overload, except that a missing or flagged source point becomes
        /// Point2D Empty instead of a flagged point. There is also no extra list of position
        /// indexes to flag.
        /// </summary>
        public static Matrix2D<double> CopyValuesFromMatrix(this Matrix2D<double> matrix,
            Matrix2D<double> valuesToCopyMatrix, IEnumerable<int> positions, bool markFlagged) {
            foreach (var i in positions) {
                if (valuesToCopyMatrix[i].IsFlagged) {
                    matrix[i].IsFlagged = true;
                    continue;
                }

                for (int j = 0; j < valuesToCopyMatrix[i].Count; j++) {
                    Point2D<double> point;
                    //null value => flagged
                    if (valuesToCopyMatrix[i][j].IsFlagged || !valuesToCopyMatrix[i][j].HasValue)
                        point = Point2D<double>.Empty;
                    else point = new Point2D<double>(valuesToCopyMatrix[i][j].X, valuesToCopyMatrix[i][j].Y, 
                        valuesToCopyMatrix[i][j].IsFlagged | markFlagged);

                    if (j >= matrix[i].Count) {
                        matrix[i].Add(point);
                    } else {
                        matrix[i][j] = point;
                    }
                }
            }

            return matrix;
        }

        /// <summary>
        /// Pairs points by index and loops to firstMatrix's point count, so secondMatrix needs at
        /// least as many points at each listed position. The calculator receives the position index
        /// and the two raw values.
        /// </summary>
        public static Matrix1D<double> PerformForEachPosition(this Matrix1D<double> firstMatrix, Matrix1D<double> secondMatrix, IEnumerable<int> positions, 
            Func<int, double, double, Point1D<double>> calculator, out List<int> flaggedPositionsNums ) {
            var newMatrix = firstMatrix.CloneAsEmptyMatrix();
            flaggedPositionsNums = new List<int>();

            foreach (var i in positions) {
                // If either input position is flagged, the output position is flagged whole.
                if (firstMatrix[i].IsFlagged || secondMatrix[i].IsFlagged) {
                    newMatrix[i].IsFlagged = true;
                    flaggedPositionsNums.Add(i);

                    continue;
                }

                for (int j = 0; j < firstMatrix[i].Count; j++) {
                    if (firstMatrix[i][j].IsFlagged || secondMatrix[i][j].IsFlagged) {
                        newMatrix[i][j] = Point1D<double>.Flagged;
                        // This branch adds i with no Contains check. A position with two flagged
                        // points is therefore listed twice, unlike the calculator branch below.
                        flaggedPositionsNums.Add(i);
                    } else {
                        newMatrix[i][j] = calculator(i, firstMatrix[i][j].Value, secondMatrix[i][j].Value);

                        if (newMatrix[i][j].IsFlagged && !flaggedPositionsNums.Contains(i))
                            flaggedPositionsNums.Add(i);
                    }
                }
            }

            return newMatrix;
        }

        /// <summary>
        /// With None the matrix is returned unchanged. With Flag the input values are copied for
        /// the excluded positions and marked flagged. Any other setting copies them unflagged.
        /// </summary>
        public static Matrix1D<double> AddExcludedResults(this Matrix1D<double> matrix,
            Matrix1D<double> inputMatrix, MatrixTransformAnalysisTransformsTransformSettingsExcludedResults exType,
            IEnumerable<int> exPositions) {
            if (exType != MatrixTransformAnalysisTransformsTransformSettingsExcludedResults.None) {
                var flagged = exType == MatrixTransformAnalysisTransformsTransformSettingsExcludedResults.Flag;
                matrix = matrix.CopyValuesFromMatrix(inputMatrix, exPositions, flagged);

            }

            return matrix;
        }

        /// <summary>
        /// This is the 2D counterpart, with the same three-way choice on exType.
        /// </summary>
        public static Matrix2D<double> AddExcludedResults(this Matrix2D<double> matrix,
            Matrix2D<double> inputMatrix, MatrixTransformAnalysisTransformsTransformSettingsExcludedResults exType,
            IEnumerable<int> exPositions) {
            if (exType != MatrixTransformAnalysisTransformsTransformSettingsExcludedResults.None) {
                var flagged = exType == MatrixTransformAnalysisTransformsTransformSettingsExcludedResults.Flag;
                matrix = matrix.CopyValuesFromMatrix(inputMatrix, exPositions, flagged);

            }

            return matrix;
        }

        /// <summary>
        /// Builds a matrix of the same kind and position count whose positions are empty and
        /// flagged. Input that is not a Matrix1D&lt;double&gt; yields a Matrix2D.
        /// </summary>
        public static IMatrix<double> GetFlaggedMatrix(dynamic matrix) {
            dynamic flaggedMatrix;
            var is1D = matrix is Matrix1D<double>;
            if (is1D) {
                flaggedMatrix = new Matrix1D<double>(Enumerable.Empty<Position1D<double>>());
            } else {
                flaggedMatrix = new Matrix2D<double>(Enumerable.Empty<Position2D<double>>());
            }
        
            for (int i = 0; i < matrix.Count; i++) {
                if (is1D) {
                    flaggedMatrix.Add(new Position1D<double>(Enumerable.Empty<double>()) { IsFlagged = true });
                }
                else {
                    flaggedMatrix.Add(new Position2D<double>(Enumerable.Empty<Point2D<double>>()) { IsFlagged = true });
                }
            }

            // The dynamic result is cast back so callers get the shared interface.
            return (IMatrix<double>)flaggedMatrix;
        }

        /// <summary>
        /// Always returns a 1D matrix whatever the input kind, with one empty flagged position for
        /// each input position.
        /// </summary>
        public static IMatrix<double> GetFlaggedEndpointMatrix(dynamic matrix) {
            var flaggedMatrix = new Matrix1D<double>(Enumerable.Empty<Position1D<double>>());

            for (int i = 0; i < matrix.Count; i++) {
                    flaggedMatrix.Add(new Position1D<double>(Enumerable.Empty<double>()) { IsFlagged = true });
            }

            return flaggedMatrix;
        }

        /// <summary>
        /// Like GetFlaggedMatrix, but the positions are left unflagged.
        /// </summary>
        public static IMatrix<double> GetEmptyMatrix(dynamic matrix) {
            dynamic emptyMatrix;
            var is1D = matrix is Matrix1D<double>;
            if (is1D) {
                emptyMatrix = new Matrix1D<double>(Enumerable.Empty<Position1D<double>>());
            } else {
                emptyMatrix = new Matrix2D<double>(Enumerable.Empty<Position2D<double>>());
            }

            for (int i = 0; i < matrix.Count; i++) {
                if (is1D) {
                    emptyMatrix.Add(new Position1D<double>(Enumerable.Empty<double>()));
                }
                else {
                    emptyMatrix.Add(new Position2D<double>(Enumerable.Empty<Point2D<double>>()));
                }
            }

            return (IMatrix<double>)emptyMatrix;
        }

        /// <summary>
        /// This is the 1D-only, unflagged counterpart of GetFlaggedEndpointMatrix.
        /// </summary>
        public static IMatrix<double> GetEmptyEndpointMatrix(dynamic matrix) {
            var emptyMatrix = new Matrix1D<double>(Enumerable.Empty<Position1D<double>>());

            for (int i = 0; i < matrix.Count; i++) {
                emptyMatrix.Add(new Position1D<double>(Enumerable.Empty<double>()));
            }

            return emptyMatrix;
        }

        /// <summary>
        /// Appends one placeholder to each listed position. It follows the copy helpers'
        /// convention: a flagged point in 1D and Point2D Empty in 2D.
        /// </summary>
        public static void AddEmptyPoint(dynamic matrix, List<int> positions) {
            var is1D = matrix is Matrix1D<double>;
            foreach (var position in positions) {
                if (is1D) {
                    matrix[position].Add(Point1D<double>.Flagged);
                } else {
                    matrix[position].Add(Point2D<double>.Empty);
                }
            }
        }

        /// <summary>
        /// Appends the same point to every listed position. For 1D matrices only Y is stored and X
        /// is ignored.
        /// </summary>
        public static void AddCalculatedPoint(dynamic matrix, List<int> positions, double X, double Y, bool isFlagged = false) {
            var is1D = matrix is Matrix1D<double>;
            foreach (var position in positions) {
                if (is1D) {
                    matrix[position].Add(new Point1D<double>(Y, isFlagged));
                } else {
                    matrix[position].Add(new Point2D<double>(X, Y, isFlagged));
                }
            }
        }
    }
}
