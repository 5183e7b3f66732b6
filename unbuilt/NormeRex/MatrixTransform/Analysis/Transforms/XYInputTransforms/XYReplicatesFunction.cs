/*
 * Reduces replicate XY data: for each used sample group whose type is in the used types, it takes
 * the group's unflagged positions that have points and combines their point lists index by index
 * with one chosen statistic, such as average, median, sum or %CV. For output index i, the i-th
 * point of every replicate that is used and not flagged goes into the calculator; a null result
 * becomes an empty point, and otherwise X comes from the group mean or the first contributing
 * point. ValidateTransformSettings must run first, because it sets the function that both the
 * calculator lookup and the display names read. Each group then adds its raw, calculated and
 * not-used series to the analysis control and logs its values, and at the end the excluded results
 * from the input are merged into the new matrix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.Helpers;
using NormeRex.MatrixTransform.Analysis.Logger;

namespace NormeRex.MatrixTransform.Analysis.Transforms.XYInputTransforms
{
    public class XYReplicatesFunction : XYInputBase
    {
        /// <summary>
        /// Each calculator returns null when there are too few points: zero points for most of
        /// them, and fewer than two for StandardDeviation and PCV. A function value with no entry
        /// here makes the lookup throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<MatrixTransformAnalysisTransformsTransformSettingsXYReplicatesFunctionFunction, Func<List<DataPoint>, double?>> _functionToCalculator =
            new Dictionary<MatrixTransformAnalysisTransformsTransformSettingsXYReplicatesFunctionFunction, Func<List<DataPoint>, double?>>
            {
                {MatrixTransformAnalysisTransformsTransformSettingsXYReplicatesFunctionFunction.Average, CalculateAverage},
                {MatrixTransformAnalysisTransformsTransformSettingsXYReplicatesFunctionFunction.Median, CalculateMedian},
                {MatrixTransformAnalysisTransformsTransformSettingsXYReplicatesFunctionFunction.StandardDeviation, CalculateStandardDeviation},
                {MatrixTransformAnalysisTransformsTransformSettingsXYReplicatesFunctionFunction.PCV, CalculatePCV},
                {MatrixTransformAnalysisTransformsTransformSettingsXYReplicatesFunctionFunction.Sum, CalculateSum},
                {MatrixTransformAnalysisTransformsTransformSettingsXYReplicatesFunctionFunction.Min, CalculateMin},
                {MatrixTransformAnalysisTransformsTransformSettingsXYReplicatesFunctionFunction.Max, CalculateMax}
            };

        /// <summary>
        /// Set only by ValidateTransformSettings; until then it holds the enum's default value.
        /// </summary>
        private MatrixTransformAnalysisTransformsTransformSettingsXYReplicatesFunctionFunction _function;

        #region Initialization

        public XYReplicatesFunction(MatrixTransformAnalysisTransformsTransform transform, Layout layoutDetail)
            : base(transform, layoutDetail)
        {
        }
        #endregion

        #region Calculations

        /// <summary>
        /// The input is dynamic because it may be a Matrix1D or a Matrix2D; the branches below cast
        /// it explicitly where the concrete type matters.
        /// </summary>
        protected override IMatrix<double> GetCalculatedMatrix(dynamic inputMatrix)
        {
            dynamic calculatedMatrix = MatrixHelper.GetEmptyMatrix(inputMatrix);

            IEnumerable<int> usedTypes = GetUsedTypes();

            bool isInputOneDimensionalMatrix = inputMatrix is Matrix1D<double>;

            // Counts only the groups that had usable positions, and serves as the series index for
            // the calculated series and the movable axes of each group.
            int calcPosIndex = 0;

            foreach (var sample in SampleGroups.Where(x => x.IsUsed && usedTypes.Contains(x.TypeId)))
            {
                string sampleName = GetSampleName(sample);

                Logger.WriteCalculationLog(string.Format("Evaluation of {0}.", sampleName), AnalysisLoggerLevel.Detailed);

                // Position ids are 1-based and matrix indexes are 0-based, so id 5 becomes index
                // 4. Positions that are flagged or have no points are dropped here, so they give
                // no replicates.
                List<int> positions = Container.GetPositionIdsByTypeAndGroup(sample).Select(pos => (int) pos - 1).Where(x => !inputMatrix[x].IsFlagged && inputMatrix[x].HasPoints).ToList();

                // Converts the 0-based indexes back to 1-based ids for the log and the chart
                // annotations.
                List<string> positionIdList =
                    positions.Select(x => LayoutDetails.GetPositionId((uint) (x + 1))).ToList();

                string positionIDs = string.Join(", ", positionIdList);

                Logger.WriteCalculationLog(string.Format("Positions: {0}.", positionIDs), AnalysisLoggerLevel.Detailed);

                // A group left with no positions gets no calculated values, series or summary log,
                // and calcPosIndex does not advance.
                if (positions.Count != 0)
                {
                    List<List<DataPoint>> pointsForSample = GetAllPointsForSample(inputMatrix, positions);

                    List<List<DataPoint>> dataNotUsed = GetNotUsedPoints(pointsForSample);

                    List<List<DataPoint>> data = GetUsedPoints(pointsForSample);

                    List<DataPoint> calculatedPoints = new List<DataPoint>();

                    // The longest replicate sets the number of output points. For lists of 3, 5
                    // and 4 points there are 5 outputs, and at index 4 only the 5-point list
                    // contributes.
                    int maximumRowCount = 0;

                    foreach (List<DataPoint> points in pointsForSample)
                    {
                        if (points.Count > maximumRowCount)
                        {
                            maximumRowCount = points.Count;
                        }
                    }

                    for (int calculatedPointPosition = 0;
                        calculatedPointPosition < maximumRowCount;
                        calculatedPointPosition++)
                    {
                        List<DataPoint> pointListFilteredWithNotFlagged = new List<DataPoint>();
                        foreach (List<DataPoint> points in pointsForSample)
                        {
                            // The count check comes before indexing, so shorter replicates just
                            // drop out at later indexes.
                            if (points.Count > calculatedPointPosition
                                && points[calculatedPointPosition].IsUsed
                                && !points[calculatedPointPosition].IsFlagged)
                            {
                                pointListFilteredWithNotFlagged.Add(points[calculatedPointPosition]);
                            }
                        }
                        // With StandardDeviation, an index where only one replicate point
                        // qualifies gives null here and becomes an empty point.
                        double? calculatedY =
                            _functionToCalculator[_function](pointListFilteredWithNotFlagged);

                        if (!calculatedY.HasValue)
                        {
                            // Every index still adds a point, so the output stays aligned with the
                            // input index even when nothing could be calculated.
                            MatrixHelper.AddEmptyPoint(calculatedMatrix, positions);
                        }
                        else
                        {
                            // Reached only when the calculator returned a value, which means the
                            // list is not empty and CalculateX can read its first element.
                            double x = CalculateX(pointListFilteredWithNotFlagged);
                            MatrixHelper.AddCalculatedPoint(calculatedMatrix, positions, x, calculatedY.Value);
                            // Calculated points are recorded only for non-null results, so this
                            // chart series can hold fewer points than the output matrix.
                            calculatedPoints.Add(new DataPoint(calculatedPointPosition,
                                // ReSharper disable once PossibleInvalidOperationException
                                x, calculatedY.Value, true, false));
                        }
                    }

                    string calculatedFunctionName = GetFunctionDisplayName();

                    AddDataToAnalysisControl(data, positionIdList, calculatedPoints, dataNotUsed, sampleName,
                        calculatedFunctionName,
                        positions, calcPosIndex);

                    calcPosIndex++;

                    if (isInputOneDimensionalMatrix)
                    {
                        // Reads back what was written for the first position of the group to log
                        // it; entries without a value are shown as "Flagged".
                        Position1D<double> calculatedPosition = calculatedMatrix[positions[0]];

                        string calculatedPointsLog =
                            String.Join(", ", calculatedPosition.Select(x => x.HasValue ? x.Value.ToString() : "Flagged"));

                        Logger.WriteCalculationLog(
                            string.Format("{0} of {1}: {2}.", calculatedFunctionName, sampleName,
                                calculatedPointsLog), AnalysisLoggerLevel.Summary);
                    }
                    else
                    {
                        Position2D<double> calculatedPosition = calculatedMatrix[positions[0]];

                        string calculatedPointsLog =
                            String.Join(", ",
                                calculatedPosition.Select(
                                    x =>
                                        x.HasValue ? x.X + ";" + x.Y : "Flagged"));

                        Logger.WriteCalculationLog(
                            string.Format("{0} of {1}: {2}.", calculatedFunctionName, sampleName,
                                calculatedPointsLog), AnalysisLoggerLevel.Summary);
                    }
                }
            }

            // Runs once after all groups, merging the excluded results from the original input
            // into the newly calculated matrix.
            if (isInputOneDimensionalMatrix)
            {
                Matrix1D<double> matrixWithNewValues = (Matrix1D<double>) calculatedMatrix;
                calculatedMatrix = MatrixHelper.AddExcludedResults(matrixWithNewValues,
                    (Matrix1D<double>) inputMatrix,
                    GetExcludedResults(), GetExcludedPosition());
            }
            else
            {
                Matrix2D<double> matrixWithNewValues = (Matrix2D<double>) calculatedMatrix;
                calculatedMatrix = MatrixHelper.AddExcludedResults(matrixWithNewValues,
                    (Matrix2D<double>) inputMatrix,
                    GetExcludedResults(), GetExcludedPosition());
            }
            return (IMatrix<double>) calculatedMatrix;
        }

        private static double? CalculateAverage(List<DataPoint> pointList)
        {
            // ReSharper disable once PossibleMultipleEnumeration
            return pointList.Count == 0 ? (double?)null : pointList.Average(p => p.Y);
        }

        /// <summary>
        /// The median is computed by StatisticHelpers from the Y values; an empty list returns null
        /// before the helper is called.
        /// </summary>
        private static double? CalculateMedian(List<DataPoint> pointList)
        {
            // ReSharper disable once PossibleMultipleEnumeration
            return pointList.Count == 0 ? (double?)null : StatisticHelpers.Median(pointList.Select(p => p.Y));
        }

        private static double? CalculateSum(List<DataPoint> pointList)
        {
            // ReSharper disable once PossibleMultipleEnumeration
            return pointList.Count == 0 ? (double?)null : pointList.Sum(p => p.Y);
        }

        /// <summary>
        /// Uses the sample standard deviation, which needs at least two values, so a single
        /// replicate gives null.
        /// </summary>
        private static double? CalculateStandardDeviation(List<DataPoint> pointList)
        {
            // ReSharper disable once PossibleMultipleEnumeration
            return pointList.Count < 2 ? (double?)null : StatisticHelpers.SampleStandardDeviation(pointList, p => p.Y);
        }

        /// <summary>
        /// Uses the same at-least-two rule as the standard deviation.
        /// </summary>
        private static double? CalculatePCV(List<DataPoint> pointList)
        {
            // ReSharper disable once PossibleMultipleEnumeration
            return pointList.Count < 2 ? (double?)null : StatisticHelpers.SamplePercentageCV(pointList.Select(p => p.Y));
        }

        /// <summary>
        /// Sorts by Y and takes the first element; Max below takes the last element of the same
        /// ordering.
        /// </summary>
        private static double? CalculateMin(List<DataPoint> pointList)
        {
            // ReSharper disable once PossibleMultipleEnumeration
            return pointList.Count == 0 ? (double?)null : pointList.OrderBy(p => p.Y).First().Y;
        }

        private static double? CalculateMax(List<DataPoint> pointList)
        {
            // ReSharper disable once PossibleMultipleEnumeration
            return pointList.Count == 0 ? (double?)null : pointList.OrderBy(p => p.Y).Last().Y;
        }

        /// <summary>
        /// With GroupMean, X values 1.0, 1.2 and 1.1 give X = 1.1; otherwise X is the first
        /// contributing point's X, so the replicate order decides which X is used.
        /// </summary>
        private double CalculateX(List<DataPoint> pointList)
        {
            return XAxisData == XYReductionAxisDataType.GroupMean ? pointList.Select(p => p.X).Average() : pointList[0].X;
        }

        /// <summary>
        /// Maps the function to the label used in logs, annotations and the control title. Any
        /// value outside the seven cases throws NotSupportedException, including from
        /// CreateAnalysisControl.
        /// </summary>
        private string GetFunctionDisplayName()
        {
            switch (_function)
            {
                case MatrixTransformAnalysisTransformsTransformSettingsXYReplicatesFunctionFunction.Average:
                    return "Average";
                case MatrixTransformAnalysisTransformsTransformSettingsXYReplicatesFunctionFunction.Max:
                    return "Maximum";
                case MatrixTransformAnalysisTransformsTransformSettingsXYReplicatesFunctionFunction.Median:
                    return "Median";
                case MatrixTransformAnalysisTransformsTransformSettingsXYReplicatesFunctionFunction.Min:
                    return "Minimum";
                case MatrixTransformAnalysisTransformsTransformSettingsXYReplicatesFunctionFunction.PCV:
                    return "%CV";
                case MatrixTransformAnalysisTransformsTransformSettingsXYReplicatesFunctionFunction.StandardDeviation:
                    return "Standard Deviation";
                case MatrixTransformAnalysisTransformsTransformSettingsXYReplicatesFunctionFunction.Sum:
                    return "Sum";
                default:
                    throw new NotSupportedException(string.Format("Function {0} is not supported. XYReplicatesFunction transform.", _function));
            }
        }

        private List<List<DataPoint>> GetAllPointsForSample(dynamic matrix, List<int> positions)
        {
            // Each 0-based position is turned back into its 1-based id for
            // CalculateDatapointsForPositions. The anonymous pair keeps the position, but only the
            // data goes on, in the same order as positions.
            return positions.Select( position => new { position, data = (List<DataPoint>)CalculateDatapointsForPositions(matrix, position, LayoutDetails.GetPositionId((uint) (position + 1)), false)} ).Select(a => a.data).ToList();
        }

        /// <summary>
        /// Keeps one list per position in the same order, so index k still matches positions[k] and
        /// positionIdList[k]; GetNotUsedPoints keeps the same shape.
        /// </summary>
        private List<List<DataPoint>> GetUsedPoints(List<List<DataPoint>> pointsForSample)
        {
            return pointsForSample.Select(points => points.Where(p => p.IsUsed).ToList()).ToList();
        }

        private List<List<DataPoint>> GetNotUsedPoints(List<List<DataPoint>> pointsForSample)
        {
            return pointsForSample.Select(points => points.Where(p => !p.IsUsed).ToList()).ToList();
        }

        /// <summary>
        /// If the settings are of the wrong type it returns false and leaves _function unset.
        /// </summary>
        protected override bool ValidateTransformSettings()
        {
            if (!ValidateSettingsOfType<MatrixTransformAnalysisTransformsTransformSettingsXYReplicatesFunction>())
            {
                return false;
            }

            // This must happen before GetCalculatedMatrix or GetFunctionDisplayName, since both
            // read _function.
            _function = ReductionSettings.Function;

            return true;
        }

        #endregion

        #region AnalysisControl

        /// <summary>
        /// Produces a title such as "Replicates Average"; the label "Group" is passed along with
        /// it.
        /// </summary>
        public override AnalysisControl CreateAnalysisControl(string id)
        {
            return GetAnalysisControl(id, string.Format("Replicates {0}", GetFunctionDisplayName()), "Group");
        }

        /// <summary>
        /// Series are added in this order: used raw points per position, then the calculated
        /// series, then not-used points per position. data and dataNotUsed line up with
        /// positionIndexes and positionIds because all of them come from the same ordered
        /// positions.
        /// </summary>
        private void AddDataToAnalysisControl(List<List<DataPoint>> data, List<string> positionIds, List<DataPoint> calcPoints,
            List<List<DataPoint>> dataNotUsed, string sample, string functionName, List<int> positionIndexes, int calcPosIndex)
        {
            for (int index = 0; index < data.Count; index++)
            {
                AddSeriesForPosition(data[index], sample, NormeRex.Data.Helpers.PointType.Normal, positionIndexes[index]);
                // An empty list gives a null first point here, and it is passed to AddAnnotation
                // as is.
                AddAnnotation(data[index].FirstOrDefault(), sample, positionIds[index], NormeRex.Data.Helpers.PointType.Normal);
            }

            AddSeriesForPosition(calcPoints, sample, NormeRex.Data.Helpers.PointType.Calculated, calcPosIndex);
            AddAnnotation(calcPoints.FirstOrDefault(), sample, string.Format("{0} of {1}", functionName, sample), NormeRex.Data.Helpers.PointType.Calculated);

            for (int index = 0; index < dataNotUsed.Count; index++)
            {
                AddSeriesForPosition(dataNotUsed[index], sample, NormeRex.Data.Helpers.PointType.NotUsed, positionIndexes[index]);
                AddAnnotation(dataNotUsed[index].FirstOrDefault(), sample, positionIds[index],
                    NormeRex.Data.Helpers.PointType.NotUsed);
            }

            // Adds the two movable X axes for the group, from XMin and XMax, at the group's
            // calculated series index.
            AddXMovableAxis(sample, XMin, calcPosIndex);
            AddXMovableAxis(sample, XMax, calcPosIndex, false);
        }

        #endregion
    }
}
