/*
 * For each used sample group whose type is allowed, combines the points of its replicate positions
 * index by index and writes the combined curve into every used position of the output matrix. A
 * derived class supplies Calculator, which gives the Y for each index group, and FunctionName,
 * which labels logs and charts; CalculateX gives the X. Input positions that are flagged or empty
 * are flagged in the output and left out of the calculation. The output matrix is created from the
 * input through the factory's CreateFlagged. For each sample, measured, calculated and excluded
 * series are added to the analysis control.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using NormeRex.Analysis.Transforms;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;
using NormeRex.Data.Pmc;
using NormeRex.PlugIns;

namespace NormeRex.Analysis.Core.Transforms.XYInputTransforms
{
    internal abstract class XYReplicatesFunctionBase<T> : XYInputRangedBase<T> where T : XYRangedBase
    {
        protected abstract string FunctionName { get; }
        protected abstract Func<IReadOnlyList<XYDataPoint>, double?> Calculator { get; }

        protected XYReplicatesFunctionBase(Transform transform, ITransformContext transformContext) : base(transform, transformContext) { }

        protected override IMatrix<double> GetCalculatedMatrix(IMatrix<double> input)
        {
            var emptyMatrix = GetEmptyMatrix(input);
            // Incremented only for samples with at least one used position, so calculated series
            // occupy consecutive slots.
            var index = 0;
            foreach (var sample in SampleGroups.Where(x => x.IsUsed && UsedTypes.Contains(x.TypeId)))
            {
                // Switching the log here sends every following write for this sample to that
                // sample's own log.
                CurrentLog = GetSampleLog(sample);
                var positions = LayoutContainer.GetPositions(sample);
                // Used positions and positions to flag split the sample's positions on the same
                // test, so every position lands in exactly one list.
                var usedPositions = positions.Where(i => !input[i].IsFlaggedOrEmpty()).ToList();
                var positionsToFlag = positions.Where(x => input[x].IsFlaggedOrEmpty()).ToList();
                var positionIds = usedPositions.Select(x => LayoutDetails.GetPositionId(x)).ToArray();

                UpdatePositionToFlagged(emptyMatrix, positionsToFlag);
                LogUsedSamplePositions(usedPositions, positionIds);
                if (usedPositions.Count > 0)
                {
                    var allPointsForSample = GetAllPointsForSample(input, usedPositions);
                    var sampleValues = CalculatePoints(allPointsForSample);
                    UpdatePointsInKineticPositions(emptyMatrix, usedPositions, sampleValues);
                    var usedOutputPoints = GetUsedPoints(allPointsForSample);
                    var unUsedPoints = GetNotUsedPoints(allPointsForSample);
                    AddDataToAnalysisControl(usedOutputPoints, positionIds, sampleValues, unUsedPoints, GetSampleName(sample), usedPositions, index);
                    index++;

                    // Every used position received the same calculated points, so reading the
                    // first one is enough for the log.
                    var resPoints = emptyMatrix[usedPositions[0]];
                    var str = String.Join(", ", resPoints.AsEnumerable().Select(x => x.ToString()));
                    CurrentLog.Write($"Sample evaluated. {FunctionName}: {str}", CalculationLogLevel.Info);
                }
            }
            UnifyKineticFlaggedPositions(emptyMatrix);
            return emptyMatrix;
        }

        private void LogUsedSamplePositions(IReadOnlyList<int> positions, IReadOnlyList<string> positionIds)
        {
            string GetIds()
            {
                return String.Join(", ", positionIds);
            }

            CurrentLog.Write("Positions: " + (positions.Any() ? GetIds() : "N/A"), CalculationLogLevel.Info);
        }

        /// <summary>
        /// When Calculator returns null for a group, no output point is made for that index; the
        /// average, for example, does this for an empty group.
        /// </summary>
        IReadOnlyList<XYDataPoint> CalculatePoints(IReadOnlyList<IReadOnlyList<XYDataPoint>> allPointsForSample)
        {
            var groupedPoints = GroupCalculablePoints(allPointsForSample);
            var calcPoints = new List<XYDataPoint>();
            foreach (var pointsGroup in groupedPoints)
            {
                var pointList = pointsGroup.ToArray();
                var y = Calculator(pointList);
                if (y != null)
                {
                    var x = CalculateX(pointList);
                    var point = new XYDataPoint(pointsGroup.Key, x, y.Value, true, false);
                    calcPoints.Add(point);
                }
            }
            return calcPoints;
        }

        /// <summary>
        /// Only used, unflagged points count. They are pooled across positions and grouped by Index
        /// in ascending order, so two replicates that each have Index 1 and 2 give two groups of
        /// two points.
        /// </summary>
        static IEnumerable<IGrouping<int, XYDataPoint>> GroupCalculablePoints(IReadOnlyList<IReadOnlyList<XYDataPoint>> allPointsForSample)
        {
            return allPointsForSample
                    .SelectMany(x => x)
                    .Where(x => x.IsUsed && !x.IsFlagged)
                    .GroupBy(x => x.Index)
                    .OrderBy(x => x.Key).ToArray();
        }

        private IMatrix<double> GetEmptyMatrix(IMatrix<double> input)
        {
            var emptyMatrix = GetOutputMatrixFactory().CreateFlagged(input);
            return emptyMatrix;
        }

        IReadOnlyList<List<XYDataPoint>> GetAllPointsForSample(IMatrix<double> matrix, IReadOnlyList<int> positions)
        {
            var result = positions.Select(zPositionIndex =>
                CalculateDataPointsForPosition(matrix[zPositionIndex], InputMatrix.ZIndex, zPositionIndex, false)).ToArray();
            return result;
        }

        /// <summary>
        /// With Actual X data the group's X values are averaged, so 1.0 and 1.2 give 1.1; otherwise
        /// the first point's X is taken.
        /// </summary>
        double CalculateX(IReadOnlyList<XYDataPoint> pointList)
        {
            return XAxisData == XYReductionAxisDataType.Actual
                    ? pointList.Select(p => p.X).Average()
                    : pointList[0].X;
        }

        void UpdatePointsInKineticPositions(IMatrix<double> matrix, IReadOnlyList<int> positions, IReadOnlyList<XYDataPoint> newPoints)
        {
            foreach (var point in newPoints)
            {
                foreach (var position in positions)
                {
                    // Each calculated point is written into every used position, at slot Index
                    // minus one, so a point with Index 1 goes to slot 0.
                    matrix.UpdatePointInKineticPosition(position, point.Index - 1, point.X, point.Y, point.IsFlagged);
                }
            }
        }

        void UpdatePositionToFlagged(IMatrix<double> matrix, IReadOnlyList<int> positions)
        {
            foreach (var x in positions)
            {
                matrix[x].IsFlagged = true;
            }
        }

        IReadOnlyList<IReadOnlyList<XYDataPoint>> GetUsedPoints(IReadOnlyList<IReadOnlyList<XYDataPoint>> samplePoints)
        {
            return samplePoints.Select(points => points.Where(p => p.IsUsed).ToArray()).ToArray();
        }

        IReadOnlyList<IReadOnlyList<XYDataPoint>> GetNotUsedPoints(IReadOnlyList<IReadOnlyList<XYDataPoint>> samplePoints)
        {
            return samplePoints.Select(points => points.Where(p => !p.IsUsed).ToArray()).ToArray();
        }

        /// <summary>
        /// data, dataNotUsed, positionIds and positionIndexes are parallel lists in the order of
        /// the sample's used positions, so element i of each refers to the same position.
        /// </summary>
        private void AddDataToAnalysisControl(IReadOnlyList<IReadOnlyList<XYDataPoint>> data, IReadOnlyList<string> positionIds,
            IReadOnlyList<XYDataPoint> calcPoints, IReadOnlyList<IReadOnlyList<XYDataPoint>> dataNotUsed, string sample, IReadOnlyList<int> positionIndexes, int calcPosIndex)
        {
            for (var i = 0; i < data.Count; i++)
            {
                AddSeriesForPosition(data[i], sample, PointType.Measurement, positionIndexes[i], InputMatrix.ZIndex);
                // FirstOrDefault gives null when a position has no points in this list, and that
                // null is passed on as it is.
                AddAnnotation(data[i].FirstOrDefault(), sample, positionIds[i], PointType.Measurement);
            }

            //add calculated points
            AddSeriesForPosition(calcPoints, sample, PointType.CalculatedReduction, calcPosIndex, OutputMatrix.ZIndex);
            AddAnnotation(calcPoints.FirstOrDefault(), sample, FunctionName + " of " + sample, PointType.CalculatedReduction);

            //add not used points
            for (var i = 0; i < dataNotUsed.Count; i++)
            {
                AddSeriesForPosition(dataNotUsed[i], sample, PointType.NotIncluded, positionIndexes[i], InputMatrix.ZIndex);
                AddAnnotation(dataNotUsed[i].FirstOrDefault(), sample, positionIds[i], PointType.NotIncluded);
            }

            AddXMovableAxis(sample, XMin, calcPosIndex, true);
            AddXMovableAxis(sample, XMax, calcPosIndex, false);
        }

        public override AnalysisControl CreateAnalysisControl(string id)
        {
            // The chart title combines "Replicates" with the derived class's FunctionName.
            return GetAnalysisControl(id, "Replicates " + FunctionName, "Group", true);
        }

        protected override IEnumerable<string> EnumerateTransformSettings()
        {
            foreach (var setting in base.EnumerateTransformSettings())
            {
                yield return setting;
            }
            yield return "Function: " + FunctionName;
        }
    }
}
