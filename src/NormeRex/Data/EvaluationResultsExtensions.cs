/*
 * Turns the flagged entries of an evaluation result into usable forms: zero-based
 * DataPointReference sequences, per-container and per-matrix filtered entry lists, a name-to-value
 * map of transform outputs, and a rebuilt copy of the data containers with flag marks set. Flagged
 * entries carry 1-based container, matrix, position and point numbers, with the numbers held as
 * comma-separated text. The reference enumerators are lazy iterators, and the combined one yields
 * points before positions. ApplyFlaggedInfo walks each container and matrix, collects its flagged
 * numbers through the filtered getters, and passes them to a 1D or 2D overload that copies every
 * point and marks the listed ones.
 */
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Data
{
    public static class EvaluationResultsExtensions
    {
        /// <summary>
        /// Converts each flagged-point entry from 1-based numbers to zero-based indices, using 0
        /// when the container or matrix is unspecified. For example, Container 2, no Matrix, PosId
        /// 3 and Points "1,4" yield (1,0,2,0) and (1,0,2,3). Nothing runs until the result is
        /// enumerated, and a null Points list yields nothing.
        /// </summary>
        public static IEnumerable<DataPointReference> GetFlaggedPoints(this EvaluationResults evalResults)
        {
            if (evalResults.Flagged.Points != null)
            {
                foreach (var evalResult in evalResults.Flagged.Points)
                {
                    var container = evalResult.ContainerSpecified ? evalResult.Container - 1 : 0;
                    var matrix = evalResult.MatrixSpecified ? evalResult.Matrix - 1 : 0;
                    var position = evalResult.PosId - 1;

                    // Parses the point numbers with the culture held by Accessors.CultureHolder.
                    int[] flaggedPointIndices = CsvFormatter.ReadCsvToInts(evalResult.Points, Accessors.CultureHolder.Culture);
                    for (int index = 0; index < flaggedPointIndices.Length; index++)
                    {
                        int pointIndex = flaggedPointIndices[index];
                        var item = new DataPointReference(container, matrix, position, pointIndex - 1);
                        yield return item;
                    }
                }
            }
        }

        /// <summary>
        /// Works like GetFlaggedPoints, but Value lists position numbers and each reference has no
        /// point index. For example, Value "2,5" with neither container nor matrix specified yields
        /// (0,0,1) and (0,0,4).
        /// </summary>
        public static IEnumerable<DataPointReference> GetFlaggedPositions(this EvaluationResults evalResults)
        {
            if (evalResults.Flagged.Positions != null)
            {
                foreach (var evalResult in evalResults.Flagged.Positions)
                {
                    var container = evalResult.ContainerSpecified ? evalResult.Container - 1 : 0;
                    var matrix = evalResult.MatrixSpecified ? evalResult.Matrix - 1 : 0;
                    int[] flaggedPointIndices = CsvFormatter.ReadCsvToInts(evalResult.Value, Accessors.CultureHolder.Culture);
                    for (int index = 0; index < flaggedPointIndices.Length; index++)
                    {
                        int pointIndex = flaggedPointIndices[index];
                        var item = new DataPointReference(container, matrix, pointIndex - 1);
                        yield return item;
                    }
                }
            }
        }

        /// <summary>
        /// Both sequences stay lazy, and all point references come before all position references.
        /// </summary>
        public static IEnumerable<DataPointReference> GetFlaggedPointsAndPositions(this EvaluationResults evalResults)
        {
            var flaggedPositions = GetFlaggedPositions(evalResults);
            return GetFlaggedPoints(evalResults).Concat(flaggedPositions);
        }

        /// <summary>
        /// An entry matches when its container equals uContIndex, or when it has no container and
        /// uContIndex is 1. The matrix is matched the same way. These indices are 1-based, unlike
        /// the references above. Returns an empty list rather than null when Points is null.
        /// </summary>
        public static List<EvaluationResultsFlaggedPoints> GetFlaggedPoints(this EvaluationResults evalResults, int uContIndex, int uMatrixIndex)
        {
            var returnValue = evalResults.Flagged.Points?.Where(p => ((p.ContainerSpecified && p.Container == uContIndex) || (!p.ContainerSpecified && uContIndex == 1)) && ((p.MatrixSpecified && p.Matrix == uMatrixIndex) || (!p.MatrixSpecified && uMatrixIndex == 1))).ToList();
            if (returnValue == null)
                returnValue = new List<EvaluationResultsFlaggedPoints>();
            return returnValue;
        }

        /// <summary>
        /// Uses the same 1-based matching rule as the flagged-points overload and also returns an
        /// empty list when Positions is null.
        /// </summary>
        public static List<EvaluationResultsFlaggedPositions> GetFlaggedPositions(this EvaluationResults evalResults, int uContIndex, int uMatrixIndex)
        {
            var returnValue = evalResults.Flagged.Positions?.Where(p => ((p.ContainerSpecified && p.Container == uContIndex) || (!p.ContainerSpecified && uContIndex == 1)) && ((p.MatrixSpecified && p.Matrix == uMatrixIndex) || (!p.MatrixSpecified && uMatrixIndex == 1))).ToList();
            if (returnValue == null)
                returnValue = new List<EvaluationResultsFlaggedPositions>();
            return returnValue;
        }

        /// <summary>
        /// ContainerIndex is compared to uContIndex as given, with no 1-based offset applied here.
        /// </summary>
        public static Dictionary<string, double> GetTOVsForContainer(this EvaluationResults evalResults, int uContIndex)
        {
            // Make sure there are no duplicates in the list
            var items = evalResults.TransformOutputVariables.Where(a => a.ContainerIndex == uContIndex).ToList();
            Dictionary<string, double> returnValue = new Dictionary<string, double>();
            foreach (var tov in items)
            {
                // The first value seen for a reference name is kept, and later entries with the
                // same name are dropped without error.
                if (!returnValue.ContainsKey(tov.ReferenceName))
                {
                    returnValue.Add(tov.ReferenceName, tov.Value);
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Builds new containers of the same shape as the input. Each matrix is rebuilt with its
        /// flagged points and positions marked, using containerIndex + 1 and matrixIndex + 1 so the
        /// 1-based filters match.
        /// </summary>
        public static Containers<double> ApplyFlaggedInfo(this EvaluationResults evalResults, Containers<double> containers)
        {
            var returnContainers = new List<Container<double>>();
            for (var containerIndex = 0; containerIndex < containers.Count; containerIndex++)
            {
                var container = containers[containerIndex];
                var returnMatrices = new List<IMatrix<double>>();
                for (int matrixIndex = 0; matrixIndex < container.Count; matrixIndex++)
                {
                    var matrix = container[matrixIndex];

                    // Need to account for deleted "removed" data
                    var flaggedPositions = evalResults.GetFlaggedPositions(containerIndex + 1, matrixIndex + 1)
                        ?.SelectMany(r => r.Value.Split(',').Select(x => Convert.ToInt32(x))).ToList();
                    // Maps PosId to its flagged point numbers. ToDictionary throws if two entries
                    // for the same matrix share a PosId, and Convert.ToInt32 throws on a part that
                    // is not a number.
                    var flaggedPoints = evalResults.GetFlaggedPoints(containerIndex + 1, matrixIndex + 1)
                                    ?.ToDictionary(a => a.PosId, a => a.Points.Split(',').Select(x => Convert.ToInt32(x)).ToList());

                    returnMatrices.Add(ApplyFlaggedInfo(matrix, flaggedPositions, flaggedPoints));
                }

                returnContainers.Add(new Container<double>(returnMatrices));
            }
            // The rebuilt containers take the string sequence held by
            // Accessors.StringSequenceHolder.
            return new Containers<double>(returnContainers, Accessors.StringSequenceHolder.StringSequence);
        }

        /// <summary>
        /// Dispatches on the runtime matrix type. Any matrix that is neither Matrix1D nor Matrix2D
        /// raises ArgumentException.
        /// </summary>
        private static IMatrix<double> ApplyFlaggedInfo(IMatrix<double> origMaxtrix, List<int> flaggedPositions, Dictionary<int, List<int>> flaggedPoints)
        {
            if (origMaxtrix as Matrix1D<double> != null)
            {
                return ApplyFlaggedInfo(origMaxtrix as Matrix1D<double>, flaggedPositions, flaggedPoints);

            }
            else if (origMaxtrix as Matrix2D<double> != null)
            {
                return ApplyFlaggedInfo(origMaxtrix as Matrix2D<double>, flaggedPositions, flaggedPoints);
            }
            else
            {
                throw new ArgumentException("Cannot perform export for non endpoint matrix ");
            }
        }

        /// <summary>
        /// Position numbers are col + 1 and point numbers are index + 1, which matches the 1-based
        /// flag data. A point is flagged only when flaggedPoints has its position and that list
        /// holds its number. For example, {3: [2]} flags the second point of the third position.
        /// </summary>
        private static IMatrix<double> ApplyFlaggedInfo(Matrix2D<double> origMaxtrix, List<int> flaggedPositions, Dictionary<int, List<int>> flaggedPoints)
        {
            List<Position2D<double>> returnPositions = new List<Position2D<double>>();

            for (int col = 0; col < origMaxtrix.Count; col++)
            {
                var pos = col + 1;
                var origPos = origMaxtrix[col];
                List<Point2D<double>> posPoints = new List<Point2D<double>>();
                for (int index = 0; index < origPos.Count; index++)
                {
                    var strPoint = origPos[index];
                    var pointNumber = index + 1;
                    bool isFlaggZero = false;
                    // Positions with no entry in flaggedPoints get every point unflagged.
                    if (flaggedPoints.ContainsKey(pos))
                    {
                        if (flaggedPoints[pos].Contains(pointNumber))
                        {
                            posPoints.Add(new Point2D<double>(strPoint.X, strPoint.Y, true));
                            isFlaggZero = true;
                        }
                    }
                    if (!isFlaggZero)
                    {
                        posPoints.Add(new Point2D<double>(strPoint.X, strPoint.Y, false));
                    }
                }

                // The position starts empty and is filled with the newly built points, so the
                // original matrix's points are not changed by this method.
                var newPos = new Position2D<double>(Enumerable.Empty<Point2D<double>>());
                newPos.AddRange(posPoints);
                // IsFlagged is set only for position numbers listed in the flagged positions.
                // Otherwise the flag keeps whatever the constructor gave it.
                if (flaggedPositions.Contains(pos))
                    newPos.IsFlagged = true;

                returnPositions.Add(newPos);
            }
            return new Matrix2D<double>(returnPositions);
        }

        /// <summary>
        /// Mirrors the 2D overload, copying each point's Value and using the same 1-based position
        /// and point numbering.
        /// </summary>
        private static IMatrix<double> ApplyFlaggedInfo(Matrix1D<double> origMaxtrix, List<int> flaggedPositions, Dictionary<int, List<int>> flaggedPoints)
        {
            List<Position1D<double>> returnPositions = new List<Position1D<double>>();

            for (int col = 0; col < origMaxtrix.Count; col++)
            {
                var pos = col + 1;
                var origPos = origMaxtrix[col];
                List<Point1D<double>> posPoints = new List<Point1D<double>>();
                for (int index = 0; index < origPos.Count; index++)
                {
                    var strPoint = origPos[index];
                    var pointNumber = index + 1;
                    bool isFlaggZero = false;
                    if (flaggedPoints.ContainsKey(pos))
                    {
                        if (flaggedPoints[pos].Contains(pointNumber))
                        {
                            posPoints.Add(new Point1D<double>(strPoint.Value, true));
                            isFlaggZero = true;
                        }
                    }
                    if (!isFlaggZero)
                    {
                        posPoints.Add(new Point1D<double>(strPoint.Value, false));
                    }
                }

                // Begins from an empty value sequence before the flag-carrying Point1D copies are
                // added.
                var newPos = new Position1D<double>(Enumerable.Empty<double>());
                newPos.AddRange(posPoints);
                if (flaggedPositions.Contains(pos))
                    newPos.IsFlagged = true;

                returnPositions.Add(newPos);
            }
            return new Matrix1D<double>(returnPositions);
        }
    }
}
