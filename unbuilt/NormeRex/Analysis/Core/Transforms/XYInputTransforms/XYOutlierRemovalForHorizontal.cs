/*
 * Flags replicate outliers within each position. While the sample %CV of the Y values is above a
 * threshold, it removes the point farthest from the mean, up to a set number of removals.
 * `ValidateTransformSettings` reads that number and the threshold into properties, and
 * `CollectOutliersRoutine` needs them. `CalculatePosition` keeps the used, unflagged points and
 * copies them to the output. It then collects outlier indices, flags them through the base class,
 * and reports the points to the analysis control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Layout;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.Analysis.Transforms;

namespace NormeRex.Analysis.Core.Transforms.XYInputTransforms
{
    internal sealed class XYOutlierRemovalForHorizontal : XYOutlierRemovalBase<TransformSettingsXYOutlierRemovalForHorizontal>
    {
        /// <summary>
        /// Defaults that apply when the settings leave a value out or give an invalid one.
        /// </summary>
        private const int OutliersToRemoveDefault = 1;
        private const double PCVThresholdDefault = 15;

        private const string MoreSign = ">";
        private const string LessSign = "<";

        /// <summary>
        /// Filled by `ValidateTransformSettings` and read by `CollectOutliersRoutine`, so
        /// validation must run before any position is calculated.
        /// </summary>
        private int OutliersToRemove { get; set; }
        private double PcvThreshold { get; set; }

        public XYOutlierRemovalForHorizontal(Transform transform, ITransformContext transformContext) 
            : base(transform, transformContext)
        {
        }

        protected override void CalculatePosition(IMatrix<double> output, int zPositionIndex, IReadOnlyList<XYDataPoint> dataPointsAll)
        {
            // Points that are unused or already flagged take no part in the %CV or in outlier
            // selection.
            XYDataPoint[] dataPointsUsed = dataPointsAll.Where(point => point.IsUsed && !point.IsFlagged).ToArray();

            CopyUsedData(output, zPositionIndex, dataPointsUsed);

            // The used points have already been copied, so a skipped position still keeps its data
            // in the output.
            if (dataPointsUsed.Length < 2)
            {
                CurrentLog.Write("Replicate outlier removal is skipped because there is only " +
                                 $"{dataPointsUsed.Length} not-flagged points in the position.", CalculationLogLevel.Info);
                return;
            }

            List<int> outlierIndices = CollectOutliersRoutine(dataPointsUsed);

            ApplyOutliers(output, zPositionIndex, outlierIndices);

            string position = LayoutDetails.GetPositionId(zPositionIndex);
            // Holds the points whose `IsUsed` is false; they are drawn as the not-used series.
            var dataPointsNotFlagged = dataPointsAll.Where(point => !point.IsUsed).ToList();

            AddDataToAnalysisControl(dataPointsUsed, dataPointsNotFlagged, position, zPositionIndex, outlierIndices);
        }

        /// <summary>
        /// Returns zero-based indices of the outliers. For example, with Y values {10, 10, 10, 30}
        /// the mean is 15 and the deviations are 5, 5, 5 and 15. If the %CV is above the threshold
        /// and the budget allows, the point at position 3 (Y=30) is removed first. The %CV is then
        /// recomputed on the remaining three values.
        /// </summary>
        private List<int> CollectOutliersRoutine(IReadOnlyList<XYDataPoint> usedDataPoints)
        {
            List<XYDataPoint> remainingPoints = usedDataPoints.ToList();
            List<int> outlierIndices = new List<int>();

            int outliersToRemove = OutliersToRemove;

            List<double> positionYValues = remainingPoints.Select(p => p.Y).ToList();

            // Calculate replicate outliers.
            double positionCV = positionYValues.SamplePercentageCV();
            // A %CV exactly equal to the threshold is logged with "<", because the test is
            // strictly greater-than.
            string comparisonSign = positionCV > PcvThreshold ? MoreSign : LessSign;

            // This uses the same condition as the loop, so "Initial" appears only when at least
            // one removal will happen.
            string cvHeader = (positionCV > PcvThreshold) && (outliersToRemove > 0) && (positionYValues.Count > 2) ? "Initial" : "Final";

            CurrentLog.Write(cvHeader + " %CV: " + positionCV.SignificantFigures(6) + " " +
                             $"is {comparisonSign} threshold ({PcvThreshold})", CalculationLogLevel.Info);

            // The loop ends once the %CV drops to the threshold or below, the removal budget
            // reaches zero, or only two values remain. An `OutliersToRemove` of 0 therefore
            // disables removal.
            while ((positionCV > PcvThreshold) && (outliersToRemove > 0) && (positionYValues.Count > 2))
            {
                // Remove outliers.
                double maxDiff = 0;
                // Because the comparison is strictly greater-than, ties go to the earliest point.
                int maxDiffIndex = 0;
                double avg = positionYValues.Average();
                for (int i = 0; i < positionYValues.Count; i++)
                {
                    if (Math.Abs(positionYValues[i] - avg) > maxDiff)
                    {
                        maxDiff = Math.Abs(positionYValues[i] - avg);
                        maxDiffIndex = i;
                    }
                }

                XYDataPoint currentPoint = remainingPoints[maxDiffIndex];
                CurrentLog.Write($"Point ({currentPoint.X},{currentPoint.Y}) is outlier.", CalculationLogLevel.Info);
                // The same index is removed from both lists so that `remainingPoints[i]` still
                // matches `positionYValues[i]`.
                outlierIndices.Add(currentPoint.Index - 1);
                remainingPoints.RemoveAt(maxDiffIndex);
                positionYValues.RemoveAt(maxDiffIndex);
                outliersToRemove--;

                positionCV = positionYValues.SamplePercentageCV();
                comparisonSign = positionCV > PcvThreshold ? MoreSign : LessSign;

                cvHeader = (positionCV > PcvThreshold) && (outliersToRemove > 0) && (positionYValues.Count > 2) ? "New" : "Final";
                // With two points left, budget remaining and %CV still above the threshold, the loop
                // cannot go on, so both remaining points are flagged too and the label reads "New" instead of "Final".
                var removeBoth = positionYValues.Count == 2 && outliersToRemove > 0 && positionCV > PcvThreshold;
                if (removeBoth)
                {
                    cvHeader = "New";
                }

                CurrentLog.Write(cvHeader + " %CV: " + positionCV.SignificantFigures(6) +
                                 $" is {comparisonSign} threshold ({PcvThreshold})", CalculationLogLevel.Info);

                // Both points stay in the lists, so the count stays at 2 and the loop ends. The
                // returned list can then hold more indices than the budget: with three points and
                // a budget of 2, all three are flagged.
                if (removeBoth)
                {
                    foreach (var point in remainingPoints)
                    {
                        outlierIndices.Add(point.Index - 1);
                    }

                    CurrentLog.Write($"The %CV exceeds threshold ({PcvThreshold}) with 2 points. Both points are removed.",
                        CalculationLogLevel.Info);
                }
            }
            return outlierIndices;
        }

        protected override bool ValidateTransformSettings(out string errorMessage)
        {
            errorMessage = null;
            // Never fails. Any invalid setting falls back to a default instead of producing an
            // error message.
            OutliersToRemove = GetOutliersToRemove();
            PcvThreshold = GetPCVThreshold();
            return true;
        }

        private int GetOutliersToRemove()
        {
            // A negative or unspecified count becomes 1; an explicit 0 is kept.
            if (!TransformSettings.OutliersToRemoveSpecified || TransformSettings.OutliersToRemove < 0)
            {
                return OutliersToRemoveDefault;
            }

            return TransformSettings.OutliersToRemove;
        }

        private double GetPCVThreshold()
        {
            double threshold;
            if (string.IsNullOrEmpty(TransformSettings.PCVThreshold))
            {
                threshold = PCVThresholdDefault;
            }
            else
            {
                // `Double.TryParse` uses the current culture; text it cannot parse falls back to
                // the threshold of 15.
                if (!Double.TryParse(TransformSettings.PCVThreshold, out threshold))
                {
                    threshold = PCVThresholdDefault;
                }
            }

            return threshold;
        }

        protected override IEnumerable<string> EnumerateTransformSettings()
        {
            foreach (string setting in base.EnumerateTransformSettings())
            {
                yield return setting;
            }

            // These settings are listed after the base class's settings, using the values resolved
            // during validation.
            yield return $"%CV Threshold: {PcvThreshold}";
            yield return $"Outliers to Remove: {OutliersToRemove}";
        }

        public override AnalysisControl CreateAnalysisControl(string id)
        {
            return GetAnalysisControl(id, "Outlier Removal for Horizontal", "Position", true);
        }
    }
}
