/*
 * Averages the replicate positions of each used sample group point by point, producing a matrix
 * with the same shape as the input, for either Y-only (1D) or XY (2D) data through dynamic
 * dispatch. GetCalculatedMatrix walks the groups and keeps only unflagged positions that have
 * points. It averages the i-th point across those replicates and hands the result to MatrixHelper
 * for the group's positions. For each group it also feeds raw, calculated and excluded series into
 * the analysis control and logs the average. After all groups, excluded results from the input are
 * merged into the output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.AnalysisTransformInformation;
using NormeRex.Data.Assays;
using NormeRex.Data.Helpers;
using NormeRex.CurveFits.Data;
using NormeRex.Data.Exceptions;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Results;
using NormeRex.Data.Xml;
using NormeRex.Data.Persistence;
using NormeRex.MatrixTransform.Analysis.Helpers;
using NormeRex.MatrixTransform.Analysis.Interfaces;
using NormeRex.MatrixTransform.Analysis.Logger;
using NormeRex.MatrixTransform.CurveFits.Xml;
using System.Xml.Linq;
using NormeRex.Data.Pmc;

namespace NormeRex.MatrixTransform.Analysis.Transforms.XYInputTransforms
{
    public class XYReplicatesAverage : XYInputBase
    {
        public XYReplicatesAverage(MatrixTransformAnalysisTransformsTransform transform, NormeRex.Data.Layout.LayoutDetails.Layout layoutDetail)
            : base(transform, layoutDetail)
        {
        }

        protected override IMatrix<double> GetCalculatedMatrix(dynamic inputMatrix)
        {
            // Starts from an empty matrix shaped like the input, so groups skipped below
            // contribute nothing except what the excluded-result merge adds.
            dynamic result = MatrixHelper.GetEmptyMatrix(inputMatrix);
            IEnumerable<int> usedTypes = GetUsedTypes();

            // Picks the log format and the AddExcludedResults overload used after the loop.
            bool isYMatrix = inputMatrix is Matrix1D<double>;

            // Counts only groups that produced output and serves as the series index for the
            // calculated series and its movable axes, independent of matrix positions.
            int calculatedPosition = 0;
            foreach (var sampleGroup in SampleGroups.Where(x => x.IsUsed && usedTypes.Contains(x.TypeId)))
            {
                string sample = GetSampleName(sampleGroup);
                Logger.WriteCalculationLog(string.Format("Evaluation of {0}.", sample), AnalysisLoggerLevel.Detailed);

                // Container position ids are 1-based in pipetting order, so ids 3 and 4 become
                // matrix indexes 2 and 3. Flagged or empty positions are dropped before any
                // averaging.
                List<int> positionIndexes = Container.GetPositionIdsByTypeAndGroup(sampleGroup, NormeRex.Data.LayoutRowCountMeaning.ByPipettingOrder, 1).Select(pos => (int)pos - 1).Where(x => !inputMatrix[x].IsFlagged && inputMatrix[x].HasPoints).ToList();
                List<string> positionIds = positionIndexes.Select(x => LayoutDetails.GetPositionId((uint)(x + 1))).ToList();
                string positions = String.Join(", ", positionIds);
                Logger.WriteCalculationLog(string.Format("Positions: {0}.", positions), AnalysisLoggerLevel.Detailed);

                // When every replicate is flagged or empty, the group gets no output and no
                // series, and calculatedPosition does not advance.
                if (positionIndexes.Count > 0)
                {
                    List<List<DataPoint>> pointsForSample = (List<List<DataPoint>>)GetAllPointsForSample(inputMatrix, positionIndexes);

                    List<List<DataPoint>> pointsNotUsed = GetNotUsedPoints(pointsForSample);
                    List<List<DataPoint>> usedPoints = GetUsedPoints(pointsForSample);

                    List<DataPoint> calcPoints = new List<DataPoint>();
                    int pointsCount = 0;
                    // Replicates can differ in length, and the longest one sets how many averaged
                    // points are produced.
                    foreach (var l in pointsForSample)
                    {
                        if (l.Count > pointsCount)
                        {
                            pointsCount = l.Count;
                        }
                    }
                    for (int i = 0; i < pointsCount; i++)
                    {
                        double x = 0;
                        double y = 0;
                        int count = 0;
                        foreach (var l in pointsForSample)
                        {
                            // A shorter replicate simply does not contribute at index i.
                            if (l.Count > i)
                            {
                                // Only used, unflagged points count. For example, Y values 2 and 4
                                // average to 3, and if the 4 is excluded the average is 2.
                                if (l[i].IsUsed && !l[i].IsFlagged)
                                {
                                    x += l[i].X;
                                    y += l[i].Y;
                                    count += 1;
                                }
                            }
                        }
                        if (count == 0)
                        {
                            // An empty point keeps later indices aligned when no replicate
                            // contributes at i. calcPoints gets no entry in this case.
                            MatrixHelper.AddEmptyPoint(result, positionIndexes);
                        }
                        else
                        {
                            double xAvg = x / count;
                            double yAvg = y / count;

                            MatrixHelper.AddCalculatedPoint(result, positionIndexes, xAvg, yAvg);

                            // Passing i keeps each calculated point's original index even when
                            // earlier indices were empty.
                            calcPoints.Add(new DataPoint(i, xAvg, yAvg, true, false));
                        }
                    }

                    AddDataToAnalysisControl(usedPoints, positionIds, calcPoints, pointsNotUsed, sample, positionIndexes, calculatedPosition);

                    calculatedPosition++;
                    if (isYMatrix)
                    {
                        // Reads the averaged series back from the group's first position for
                        // logging. Entries without a value print as "Flagged".
                        Position1D<double> avg = result[positionIndexes[0]];
                        string avgString = String.Join(", ", avg.Select(x => x.HasValue ? x.Value.ToString() : "Flagged"));
                        Logger.WriteCalculationLog(string.Format("Average of {0}: {1}.", sample, avgString), AnalysisLoggerLevel.Summary);
                    }
                    else
                    {
                        Position2D<double> avg = result[positionIndexes[0]];
                        string avgString = String.Join(", ", avg.Select(x => x.HasValue ? x.X.ToString() + ";" + x.Y.ToString() : "Flagged"));
                        Logger.WriteCalculationLog(string.Format("Average of {0}: {1}.", sample, avgString), AnalysisLoggerLevel.Summary);
                    }
                }
            }

            // Excluded results are taken from the original input only after all groups have been
            // averaged.
            if (isYMatrix)
            {
                result = MatrixHelper.AddExcludedResults((Matrix1D<double>)result, (Matrix1D<double>)inputMatrix, GetExcludedResults(), GetExcludedPosition());
            }
            else
            {
                result = MatrixHelper.AddExcludedResults((Matrix2D<double>)result, (Matrix2D<double>)inputMatrix, GetExcludedResults(), GetExcludedPosition());
            }

            return result;
        }

        /// <summary>
        /// Returns one DataPoint list per position in the same order as positions, so entry i
        /// matches positionIndexes[i] and positionIds[i]. The anonymous pairing with position is
        /// discarded.
        /// </summary>
        private List<List<DataPoint>> GetAllPointsForSample(dynamic matrix, List<int> positions)
        {
            return positions.Select(position => new { position = position, data = (List<DataPoint>)CalculateDatapointsForPositions(matrix, position, LayoutDetails.GetPositionId((uint)(position + 1)), false) })
                            .Select(a => a.data)
                            .ToList();
        }

        /// <summary>
        /// Keeps one list per replicate even when it is empty, so indexes stay aligned with
        /// positionIndexes. Flagged points stay in these lists although the averaging loop skips
        /// them.
        /// </summary>
        private List<List<DataPoint>> GetUsedPoints(List<List<DataPoint>> pointsForSample)
        {
            return pointsForSample.Select(points => points.Where(p => p.IsUsed).ToList())
                                   .ToList();
        }

        /// <summary>
        /// Holds the complement of GetUsedPoints, with the same per-replicate alignment.
        /// </summary>
        private List<List<DataPoint>> GetNotUsedPoints(List<List<DataPoint>> pointsForSample)
        {
            return pointsForSample.Select(points => points.Where(p => !p.IsUsed).ToList())
                                   .ToList();
        }

        protected override bool ValidateTransformSettings()
        {
            return ValidateSettingsOfType<MatrixTransformAnalysisTransformsTransformSettingsXYReplicatesAverage>();
        }

        public override AnalysisControl CreateAnalysisControl(string id)
        {
            return GetAnalysisControl(id, "Replicates Average", "Group", true);
        }

        /// <summary>
        /// Adds raw series per replicate, then the calculated average at calcPosIndex, then
        /// excluded series per replicate. Any of these lists can be empty, in which case
        /// FirstOrDefault passes null to AddAnnotation.
        /// </summary>
        private void AddDataToAnalysisControl(List<List<DataPoint>> data, List<string> positionIds, List<DataPoint> calcPoints, List<List<DataPoint>> dataNotUsed, string sample, List<int> positionIndexes, int calcPosIndex)
        {
            for (int i = 0; i < data.Count; i++)
            {
                AddSeriesForPosition(data[i], sample, PointType.Raw_Data, positionIndexes[i], 0);
                AddAnnotation(data[i].FirstOrDefault(), sample, positionIds[i], PointType.Raw_Data);
            }
            AddSeriesForPosition(calcPoints, sample, PointType.Calculated, calcPosIndex, 0);
            AddAnnotation(calcPoints.FirstOrDefault(), sample, String.Format("Average of {0}", sample), PointType.Calculated);
            for (int i = 0; i < dataNotUsed.Count; i++)
            {
                AddSeriesForPosition(dataNotUsed[i], sample, PointType.Excluded, positionIndexes[i], 0);
                AddAnnotation(dataNotUsed[i].FirstOrDefault(), sample, positionIds[i], PointType.Excluded);
            }
            // Movable X axes at XMin and XMax are attached to the group's calculated series index,
            // not to a matrix position.
            AddXMovableAxis(sample, XMin, calcPosIndex, true);
            AddXMovableAxis(sample, XMax, calcPosIndex, false);
        }
    }
}
