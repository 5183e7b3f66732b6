/*
 * Computes the blank value used to correct a sample position: it chooses a blank sample group from
 * the settings, collects that group's usable positions from the input matrix, averages their data
 * points and wraps the outcome in a BlankCorrectionResult. CalculateBlank is the entry point; it
 * sets CurrentBlankLogger, which every later step writes to, so the helpers may only run after
 * that assignment. A result for a fixed numeric group is cached in PreviousResult and returned for
 * later positions. BlankPositionData carries the collected point sets from the collecting step to
 * the averaging step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Concentrations;
using NormeRex.Analysis.SampleTable;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Expressions;

namespace NormeRex.Analysis.Transforms
{
    public class BlankCorrectionCalculator<TMatrix> where TMatrix : IMatrix<double>
    {
        #region readonly fields

        private readonly IAnalysisContext context;
        private readonly IContextualEvaluator evaluator;
        private readonly TransformBase transform;
        private readonly BlankCorrectionSettings<TMatrix> settings;
        private readonly DataPointCalculatorFunction<TMatrix> dataPointCalculator;
        #endregion

        private LayoutDetails.Layout Layout { get { return context.ProcessorData.LayoutDetails; } }
        private ICalculationLoggerBase CurrentBlankLogger { get; set; }
        private BlankCorrectionResult PreviousResult { get; set; }

        public BlankCorrectionCalculator(IAnalysisContext context,
                                         IContextualEvaluator evaluator,
                                         TransformBase transform,
                                         BlankCorrectionSettings<TMatrix> settings,
                                         DataPointCalculatorFunction<TMatrix> dataPointCalculator)
        {
            this.context = context ?? throw new ArgumentNullException("context");
            this.evaluator = evaluator ?? throw new ArgumentNullException("evaluator");
            this.transform = transform ?? throw new ArgumentNullException("transform");
            this.settings = settings ?? throw new ArgumentNullException("settings");
            this.dataPointCalculator = dataPointCalculator ?? throw new ArgumentNullException("dataPointCalculator");
        }

        public BlankCorrectionResult CalculateBlank(int zIndex, ICalculationLoggerBase logger)
        {
            // Recalculates on the first call or when the group depends on the position (X or
            // Expression). Only a Number group, which is the same for every position, reuses the
            // cache.
            if (PreviousResult == null || PreviousResult.Value == null || settings.BlankGroupType != BlankCorrectionGroupType.Number)
            {
                // Must come before CreateBlankCorrectionResult, because the nested log entry
                // returned here is where all later blank messages are written.
                CurrentBlankLogger = logger.Write("Blank correction value calculation");
                PreviousResult = CreateBlankCorrectionResult(zIndex);
                return PreviousResult;
            }

            // On reuse nothing is recalculated, so only the cached value is logged. A cached
            // result whose Value is null is never reused, so string.Join gets a value here.
            var result = logger.Write("Used previous blank value: " + string.Join(", ", PreviousResult.Value));
            return PreviousResult;
        }

        private BlankCorrectionResult CreateBlankCorrectionResult(int zIndex)
        {
            var positionId = Layout.GetPositionId(zIndex);
            var sample = transform.GetSample(zIndex);
            Position1D<decimal> blankValue = null;

            // Picks the group number in one of three ways: a fixed number from settings, the
            // sample's own group, or an expression evaluated with x bound to the sample's group. A
            // group type that matches no case leaves blankValue null.
            switch (settings.BlankGroupType)
            {
                case BlankCorrectionGroupType.Number:
                    blankValue = CalculateBlankValue(settings.BlankGroupNumber);
                    break;

                case BlankCorrectionGroupType.X:
                    blankValue = CalculateBlankValue(sample.Group);
                    break;

                case BlankCorrectionGroupType.Expression:
                    var expressionValue = TryEvaluatePositionLayoutExpression(zIndex, sample.Group, settings.BlankGroup);
                    if (!expressionValue.HasValue)
                    {
                        var msg = "The blank sample group for " + positionId +
                                  " position refers to " + settings.BlankGroup +
                                  " expression but it could not be evaluated";
                        var hasValueLog = CurrentBlankLogger.Write(msg, level: CalculationLogLevel.Error);

                        // An expression that fails to evaluate, or whose value is below 1, is
                        // logged as an error and then raised as a configuration exception, so no
                        // result is returned.
                        throw transform.GetInvalidTransformConfigurationException(msg);
                    }

                    blankValue = CalculateBlankValue(expressionValue.Value);

                    break;
            }

            // An empty position counts as failure, just like null. SingleAverage returns one when
            // there are no usable points, and point-by-point returns one when every set is empty.
            // The caller then gets IsSuccess false and a null Value.
            if (blankValue != null && blankValue.Any())
            {
                return new BlankCorrectionResult(blankValue, true);
            }

            return new BlankCorrectionResult(null, false);
        }

        private Position1D<decimal> CalculateBlankValue(int blankSampleGroupNumber)
        {
            var blankData = GetDataForBlankCalibrationsMatrix(blankSampleGroupNumber);
            var blankPositionNames = blankData.PositionIds.Select(n => Layout.GetPositionId(n));
            var joinedBlankPositionNames = string.Join(", ", blankPositionNames);

            var positionsCountLog = CurrentBlankLogger.Write("Used blank positions: " + joinedBlankPositionNames);
            switch (settings.BlankCorrectionCalculationType)
            {
                case BlankCorrectionCalculationType.PointByPointAverage:
                    return CalculateBlankValuesUsingExistingPoints(blankData);
                case BlankCorrectionCalculationType.SingleAverage:
                    return CalculateAverageBlankValue(blankData);
            }

            throw new ArgumentOutOfRangeException("BlankCorrectionCalculationType");
        }

        /// <summary>
        /// Averages point by point. Slot i is the mean of the i-th points of every set long enough
        /// to have one, ignoring flagged or unused points. A slot with no valid point becomes
        /// Flagged. For example, sets [2, 4, 6] and [4, 8] give [3, 6, 6].
        /// </summary>
        private Position1D<decimal> CalculateBlankValuesUsingExistingPoints(BlankPositionData blankData)
        {
            var blankValue = new Position1D<decimal>(Enumerable.Empty<decimal>());

            for (int i = 0; i < blankData.MaxPointsCount; i++)
            {
                decimal sumOfIthPointsValues = 0;
                var validBlankPointsCount = 0;
                foreach (var blankPoints in blankData.PointSets)
                {
                    if (blankPoints != null && blankPoints.Count > i)
                    {
                        if (!blankPoints[i].IsFlagged && blankPoints[i].IsUsed)
                        {
                            sumOfIthPointsValues += Convert.ToDecimal(blankPoints[i].Value);
                            validBlankPointsCount += 1;
                        }
                    }
                }
                
                blankValue.Add(validBlankPointsCount > 0
                               ? new Point1D<decimal>(sumOfIthPointsValues / Convert.ToDecimal(validBlankPointsCount), false)
                               : Point1D<decimal>.Flagged);
            }

            var blankValuesString =
                blankValue.Select(p => (p.IsFlagged || !p.HasValue) ? "-" : string.Format("{0}", p.Value));

            var blankValueLog = CurrentBlankLogger.Write(
                "Blank value: " + string.Join(", ", blankValuesString));
            return blankValue;
        }

        /// <summary>
        /// Takes the mean of each set's valid points and then the mean of those means, so each
        /// position counts equally whatever its point count. Sets with valid points 2, 4 and 9 give
        /// (3 + 9) / 2 = 6, not the pooled 5. Sets with no valid point are dropped first.
        /// </summary>
        private Position1D<decimal> CalculateAverageBlankValue(BlankPositionData blankData)
        {
            var blankValue = new Position1D<decimal>(Enumerable.Empty<decimal>());

            var localBlankData = blankData.PointSets.Where(blank =>
                blank != null && 
                blank.Where(p => !p.IsFlagged && p.IsUsed).Any()
            ).ToArray();

            if(localBlankData.Any() == false)
            {
                var blankValueFlaggedLog = CurrentBlankLogger.Write("Blank value: Flagged");
                // Returns an empty position rather than a flagged point, and
                // CreateBlankCorrectionResult turns that into a failed result.
                return blankValue;
            }

            var average = localBlankData.Average(blank =>
                blank.Where(c => !c.IsFlagged && c.IsUsed).Average(c => Convert.ToDecimal(c.Value)));

            var blankValueLog = CurrentBlankLogger.Write($"Blank value: {average}");

            return new Position1D<decimal>(average);
        }

        private BlankPositionData GetDataForBlankCalibrationsMatrix(int blankGroup)
        {
            // Resolves the matrix and fills blankPositionNumbers with the indices of the positions
            // that belong to the blank sample type and group.
            var inputMatrix = transform.ResolveMatrixAndIndices(settings.InputMatrixData, settings.BlankType, blankGroup, out var blankPositionNumbers);
            var result = new BlankPositionData();

            foreach (var blankPositionId in blankPositionNumbers)
            {
                var blankPosition = inputMatrix[blankPositionId];
                // Skips flagged positions, positions without points, and positions whose
                // calculated points include a null entry, so every collected set is fully
                // populated.
                if (blankPosition.IsFlagged || !blankPosition.HasPoints)
                {
                    continue;
                }

                var points = dataPointCalculator(CurrentBlankLogger, inputMatrix, blankPositionId);

                if (points.Contains(null))
                {
                    continue;
                }

                // MaxPointsCount starts at -1 and becomes at least 0 after the first set is added.
                // It ends as the longest set's length, which bounds the point-by-point loop.
                result.MaxPointsCount = Math.Max(result.MaxPointsCount, points.Count);
                result.PositionIds.Add(blankPositionId);
                result.PointSets.Add(points);
            }

            // Raised whenever no position passes the filters above, whether the group is absent
            // from the layout or all of its positions were skipped.
            if(result.PositionIds.Count == 0)
            {
                var blankTypeName = Layout.SampleName(settings.BlankType);
                var message = $"The configuration refers to the sample group {blankTypeName}{blankGroup} but there is no such group defined on the layout";
                var log = CurrentBlankLogger.Write(message, level: CalculationLogLevel.Error);
                throw transform.GetInvalidTransformConfigurationException(message + ".");
            }

            return result;
        }

        /// <summary>
        /// Tries to process expression as integer using position layout expression evaluator.
        /// </summary>
        private int? TryEvaluatePositionLayoutExpression(int zIndex, int x, string expression)
        {
            double zeroIndexPositionNumber;
            var error = evaluator.ForPosition(zIndex).WithVar("x", x).TryEvaluateInCurrentCulture(expression, out zeroIndexPositionNumber);
            // An evaluator error or a value below 1 gives null. Otherwise the cast truncates
            // toward zero, so 2.7 becomes group 2.
            if (!string.IsNullOrEmpty(error) || zeroIndexPositionNumber < 1)
            {
                return null;
            }

            return (int)zeroIndexPositionNumber;
        }
    }
}

namespace App.Concentrations
{
    using System.Collections.Generic;
    using NormeRex.Analysis.Transforms;

    /// <summary>
    /// PositionIds and PointSets are parallel lists: entry i of each belongs to the same blank
    /// position. Only positions that passed filtering are added.
    /// </summary>
    internal class BlankPositionData
    {
        public readonly List<int> PositionIds = new List<int>();
        public readonly List<IReadOnlyList<IDataPoint>> PointSets = new List<IReadOnlyList<IDataPoint>>();
        public int MaxPointsCount { get; set; } = -1;
    }
}
