/*
 * Reduces the replicate positions of each sample group to one calculated curve and logs the result
 * for charting. TransformMatrix visits each used sample group of a used type, drops positions
 * whose input is flagged or empty, gathers the in-range points of the rest, and groups them by
 * point index. The derived class's Calculator turns each group into one value, and
 * SetCalculatedPoints writes that value into every kept position of the output matrix. The log
 * members (WriteLog, the Add*Series and AddAnnotation calls) read CurrentLog, so it is set per
 * group before any of them run.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Charting
{
    using NormeRex.Analysis.Transforms;
    using NormeRex.Data;
    using NormeRex.Data.Pmc;
    using NormeRex.Data.Xml;
    using NormeRex.PlugIns;



    /// <summary>
    /// Base for replicate reductions; a derived class supplies only the function's display name and
    /// the calculator applied to each index group.
    /// </summary>
    internal abstract class ReplicateReductionBase<CT> : XYRangeTransformBase<CT>
        where CT : XYRangedBase
    {
        /// <summary>
        /// Used in log text, the analysis control caption and the listed transform settings.
        /// </summary>
        protected abstract string FunctionName { get; }
        /// <summary>
        /// Returns null when no value can be produced for a group; that index is then left out of
        /// the result.
        /// </summary>
        protected abstract Func<IReadOnlyList<XYDataPoint>, double?> Calculator { get; }

        protected ReplicateReductionBase(
            Transform transform, ITransformContext context)
            : base(transform, context)
        { }


        /// <summary>
        /// Returns a new matrix; the input is only read, and output changes go to the copy made by
        /// CreateOutput.
        /// </summary>
        protected override IMatrix<double> TransformMatrix(IMatrix<double> input)
        {
            // The output starts as the output matrix factory's CreateFlagged copy of the input;
            // positions reached below are then updated or flagged.
            IMatrix<double> _output = CreateOutput(input);

            int index = 0;

            var groups =
                SampleGroups.Where(
                    c =>
                        c.IsUsed && UsedTypes.Contains(c.TypeId));

            foreach (var group in groups)
            {
                CurrentLog = GetSampleLog(group);

                IReadOnlyList<int> positions = LayoutContainer.GetPositions(group);
                // Only positions with usable input take part in the calculation and the logs.
                var positionsList = positions.Where(c => !input[c].IsFlaggedOrEmpty()).ToList();
                var unflaggedPositions = positions.Where(c => input[c].IsFlaggedOrEmpty()).ToList();

                var positionNames = positionsList.Select(c => LayoutDetails.GetPositionId(c)).ToArray();

                // Positions whose input is flagged or empty are flagged in the output, even when
                // the group then has no usable position left.
                FlagPositions(_output, unflaggedPositions);

                WritePositionsLog(positionsList, positionNames);

                // A group with no usable position writes its position log but no series,
                // calculation or sample log line.
                if (!positionsList.Any())
                    continue;

                var pointsList = GetAllPoints(input, positionsList);

                // One calculated point per point index that has a non-null result, ordered by
                // index.
                var points = AddCalculatedPoints(pointsList);

                // Every usable position of the group receives the same calculated curve.
                SetCalculatedPoints(_output, positionsList, points);

                // Per position, the used points go to the input series and the unused ones to a
                // separate series; both lists keep the order of positionsList so index i matches
                // positionNames[i] and positionsList[i].
                var inputPoints = UsedPoints(pointsList);

                var outputPointsPerPosition = UnusedPoints(pointsList);

                // index counts only groups that reached the calculation, so it numbers the
                // sample-group series consecutively.
                WriteLog(inputPoints, positionNames, points,
                         outputPointsPerPosition, GetSampleName(group),
                         positionsList, index++);

                // All kept positions hold the same result, so the first one is enough for the log
                // line.
                var position = _output[positionsList[0]];
                CurrentLog.Write($"Sample evaluated. {FunctionName}: {string.Join(", ", position.AsEnumerable())}");
            }

            // Runs once after all groups, on the whole output.
            FlagEmptyPositions(_output);

            return _output;
        }

        private void WritePositionsLog(
            IReadOnlyList<int> positions, IReadOnlyList<string> positionNames)
        {
            CurrentLog.Write(
                "Positions: " + (positions.Any() ? string.Join(", ", positionNames) : "N/A"));
        }

        /// <summary>
        /// Example: if Calculator averages Y and index 1 holds Y 2 and 4 across two positions, the
        /// point for index 1 gets Y 3.
        /// </summary>
        private IReadOnlyList<XYDataPoint> AddCalculatedPoints(IReadOnlyList<IReadOnlyList<XYDataPoint>> pointsList)
        {
            var groupedPoints = GetGroupedPoints(pointsList);
            var points = new List<XYDataPoint>();

            foreach (var group in groupedPoints)
            {
                var xyPoints = group.ToArray();
                var value = Calculator(xyPoints);

                // A null result drops this index, so the returned list can be shorter than the
                // number of index groups.
                if (value == null)
                    continue;

                double xValue = GetXValue(xyPoints);

                var point = new XYDataPoint(group.Key, xValue, value.Value, true, false);

                points.Add(point);
            }


            return points;
        }

        /// <summary>
        /// Only points that are used and not flagged reach the calculator; points from all
        /// positions sharing an Index form one group.
        /// </summary>
        private static IEnumerable<IGrouping<int, XYDataPoint>>
            GetGroupedPoints(IReadOnlyList<IReadOnlyList<XYDataPoint>> pointsList)
        {
            return pointsList
                .SelectMany(c => c)
                .Where(c => c.IsUsed && !c.IsFlagged)
                .GroupBy(c => c.Index, c => c)
                .OrderBy(c => c.Key)
                .ToArray();
        }

        private IMatrix<double> CreateOutput(IMatrix<double> input)
        {
            return GetOutputMatrixFactory().CreateFlagged(input);
        }

        /// <summary>
        /// Each position yields its points within the range at the input matrix's Z index; the
        /// matrix passed in is the input.
        /// </summary>
        private IReadOnlyList<List<XYDataPoint>> GetAllPoints(
            IMatrix<double> output, IReadOnlyList<int> positionsList)
        {
            return positionsList
                .Select(c => GetPointsInRange(output[c], InputMatrix.ZIndex, c, false))
                .ToArray();
        }

        /// <summary>
        /// With a non-default XAxisDataType the X values are averaged, e.g. X 10 and 12 give 11;
        /// otherwise the first point's X, here 10, is used.
        /// </summary>
        private double GetXValue(
            IReadOnlyList<XYDataPoint> xyPoints)
        {
            if (XAxisDataType != default(XYReductionAxisDataType))
                return xyPoints.Select(c => c.X).Average();

            return xyPoints[0].X;
        }

        /// <summary>
        /// The point's Index minus one is the slot passed to UpdatePointInKineticPosition, for
        /// every position in the list.
        /// </summary>
        private void SetCalculatedPoints(
            IMatrix<double> output,
            IReadOnlyList<int> positions,
            IReadOnlyList<XYDataPoint> points)
        {
            foreach (var position in points)
            {
                foreach (var c in positions)
                {
                    output.UpdatePointInKineticPosition(c, position.Index - 1,
                    position.X, position.Y, position.IsFlagged);
                }
            }
        }

        private void FlagPositions(IMatrix<double> output,
                                   IReadOnlyList<int> positions)
        {

            foreach (var c in positions)
            {
                output[c].IsFlagged = true;
            }
        }

        /// <summary>
        /// Keeps one array per position, including empty ones, so it stays aligned with the
        /// position list.
        /// </summary>
        private IReadOnlyList<XYDataPoint[]> UsedPoints(IReadOnlyList<IReadOnlyList<XYDataPoint>> pointsList)
        {
            return pointsList.Select(
                c => c.Where(d => d.IsUsed).ToArray()
                ).ToArray();
        }

        private IReadOnlyList<XYDataPoint[]> UnusedPoints(IReadOnlyList<IReadOnlyList<XYDataPoint>> pointsList)
        {
            return pointsList.Select(
                c => c.Where(d => !d.IsUsed).ToArray()
                ).ToArray();
        }

        /// <summary>
        /// evaluatedSamples numbers the sample-group series and the extreme series; positions[i]
        /// numbers each per-position series.
        /// </summary>
        private void WriteLog(
           IReadOnlyList<IReadOnlyList<XYDataPoint>> inputPoints,
           IReadOnlyList<string> positionNames,
           IReadOnlyList<XYDataPoint> outputPoints,
           IReadOnlyList<IReadOnlyList<XYDataPoint>> outputPointsPerPosition,
           string sampleName,
           IReadOnlyList<int> positions,
           int evaluatedSamples)
        {
            for (int i = 0; i < inputPoints.Count; i++)
            {
                AddFlaggableSeries(
                    inputPoints[i], sampleName, PointType.Positions, positions[i],
                    InputMatrix.ZIndex);

                // An empty point list gives FirstOrDefault null, which is passed to AddAnnotation
                // as is.
                AddAnnotation(
                    inputPoints[i].FirstOrDefault(),
                    sampleName, positionNames[i], PointType.Positions);
            }
            // The calculated curve is charted at the output matrix's Z index, the per-position
            // series at the input's.
            AddFlaggableSeries(
                outputPoints, sampleName, PointType.SampleGroup, evaluatedSamples,
                OutputMatrix.ZIndex);

            AddAnnotation(
                outputPoints.FirstOrDefault(),
                sampleName, FunctionName + " of " + sampleName, PointType.SampleGroup);

            for (int i = 0; i < outputPointsPerPosition.Count; i++)
            {
                AddFlaggableSeries(
                    outputPointsPerPosition[i], sampleName,
                    PointType.UsedPoints, positions[i],
                    InputMatrix.ZIndex);

                AddAnnotation(
                    outputPointsPerPosition[i].FirstOrDefault(),
                    sampleName, positionNames[i],
                    PointType.UsedPoints);
            }
            // Adds extreme series at XMin and XMax for the sample, told apart by the last
            // argument.
            AddExtremeSeries(sampleName,
                             XMin, evaluatedSamples, true);
            AddExtremeSeries(sampleName,
                             XMax, evaluatedSamples, false);

        }

        /// <summary>
        /// Caption is "Replicates " followed by the function name, e.g. "Replicates Mean" when
        /// FunctionName is "Mean".
        /// </summary>
        public override AnalysisControl CreateAnalysisControl(string id)
        {
            return BuildAnalysisControl(id, $"Replicates {FunctionName}",
                "Group", true);
        }

        /// <summary>
        /// Base settings come first, then the function line.
        /// </summary>
        protected override IEnumerable<string> EnumerateTransformSettings()
        {
            foreach (var setting in base.EnumerateTransformSettings())
                yield return setting;

            yield return $"Function: {FunctionName}";
        }
    }
}
