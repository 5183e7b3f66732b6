using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Transforms;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;

namespace Charting
{
    /// <summary>
    /// A PlugIn for removing qualitative (or concentration) outliers
    /// (based on %CV - used for horizontal timecourse experiments e.g. dilutions).
    /// </summary>
    internal sealed class HorizontalOutlierRemovalTransform :
        OutlierRemovalTransformBase<MatrixTransformAnalysisTransformsTransformSettingsXYOutlierRemovalForHorizontal>
    {
        #region Constants

        /// <summary>
        /// The default number of outliers to remove.
        /// </summary>
        private const int DefaultOutliersToRemove = 1;

        /// <summary>
        /// The default %CV outlier threshold.
        /// </summary>
        private const double DefaultPcvThreshold = 15.0;

        /// <summary>
        /// Indicates a CV above the threshold
        /// </summary>
        private const string AboveThresholdSymbol = ">";

        /// <summary>
        /// Indicates a CV below the threshold
        /// </summary>
        private const string BelowThresholdSymbol = "<";

        #endregion 
        
        #region Fields

        /// <summary>
        /// Number of outliers to remove for each analysis region
        /// </summary>
        private int _outliersToRemove;

        /// <summary>
        /// %CV threshold for controlling outlier removal
        /// </summary>
        private double _pcvThreshold;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="HorizontalOutlierRemovalTransform"/> class.
        /// </summary>
        /// <param name="transform">The transform.</param>
        /// <param name="transformContext">The transform context.</param>
        public HorizontalOutlierRemovalTransform(Transform transform, ITransformContext transformContext)
            : base(transform, transformContext)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the defined number of outliers to remove.
        /// </summary>
        /// <value>The number of outliers to remove.</value>
        private int OutliersToRemove
        {
            get { return _outliersToRemove; }
            set { _outliersToRemove = value; }
        }

        /// <summary>
        /// Gets or sets the %CV threshold for controlling outlier removal.
        /// </summary>
        /// <value>The %CV outlier threshold.</value>
        private double PcvThreshold
        {
            get { return _pcvThreshold; }
            set { _pcvThreshold = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Removes the outliers for a given position.
        /// </summary>
        /// <param name="matrix">The matrix.</param>
        /// <param name="positionIndex">The position index.</param>
        /// <param name="allPoints">All the points associated with a position</param>
        protected override void ApplyReduction(IMatrix<double> matrix, int positionIndex,
            IReadOnlyList<XYDataPoint> allPoints)
        {
            // Only used and not already flagged points take part; flagged ones from earlier steps
            // never re-enter the %CV calculation.
            var usedAndNotFlaggedPointsForPosition = allPoints.Where(p => p.IsUsed && !p.IsFlagged).ToArray();
            UpdatePointsInMatrix(matrix, positionIndex, usedAndNotFlaggedPointsForPosition);

            // A sample %CV needs at least two values, so with fewer points nothing is flagged and
            // no chart output is written.
            if (usedAndNotFlaggedPointsForPosition.Count() < 2)
            {
                this.CurrentLog.Write(
                    "Replicate outlier removal is skipped because there is only " +
                    string.Format("{0} not-flagged points in the position.", usedAndNotFlaggedPointsForPosition.Count()));
                return;
            }

            var outlierPointIndexes = DetermineOutliers(usedAndNotFlaggedPointsForPosition);
            FlagOutlierPoints(matrix, positionIndex, outlierPointIndexes);

            // Write the calculations
            var filePrefix = this.LayoutDetails.GetPositionId(positionIndex);
            // The chart "all points" series is passed the unused points only, not the full list.
            var unusedPoints = allPoints.Where(p => !p.IsUsed).ToList();
            WriteOutlierResults(usedAndNotFlaggedPointsForPosition, unusedPoints, filePrefix, positionIndex, outlierPointIndexes);
        }

        /// <summary>
        /// Determines the outliers - based on %CV
        /// </summary>
        /// <param name="usedPointsForPosition">The used points for position.</param>
        /// <returns>Outlier point indexes</returns>
        private List<int> DetermineOutliers(IReadOnlyList<XYDataPoint> usedPointsForPosition)
        {
            // Remove outliers using industry standard %CV approach.
            // Successive measurements removed from dataset if %CV exceeds a
            // predetermined threshold    

            var replicatePoints = usedPointsForPosition.ToList();
            var removedPointIndexes = new List<int>();
            // A local copy is counted down so the configured limit stays unchanged for the next
            // position.
            var localOutliersToRemove = OutliersToRemove;
            var yValueList = replicatePoints.Select(p => p.Y).ToList();
            var pcv = StatisticHelpers.SamplePercentageCV(yValueList);
            var pcvComparisonString = pcv > PcvThreshold ? AboveThresholdSymbol : BelowThresholdSymbol;
            // The same three conditions as the loop decide the label: "Initial" only when at least
            // one removal will follow.
            var reportingLogSymbol = pcv > PcvThreshold && localOutliersToRemove > 0 && yValueList.Count > 2
                ? "Initial"
                : "Final";
            this.CurrentLog.Write(string.Format("{0} %CV: {1} {2}", reportingLogSymbol, pcv.SignificantFigures(6, CultureHolder.Culture),
                string.Format("is {0} threshold ({1})", pcvComparisonString, PcvThreshold)));
           
            // Removal stops once %CV is at or below the threshold, the limit is used up, or only
            // two values remain. Example: threshold 15, limit 1, values 10, 10, 20 give a %CV
            // above 15, so 20 (furthest from the mean 13.33) is removed.
            while (pcv > PcvThreshold && localOutliersToRemove > 0 && yValueList.Count > 2)
            {
                var distanceFromAverage = 0.0;
                var outlierIndex = 0;
                var yValueAverage = yValueList.Average();

                for (var pointIndex = 0; pointIndex < yValueList.Count; pointIndex++)
                {
                    // Strict greater-than keeps the first of equally distant values; if all values
                    // are equal the distance stays zero and index 0 is chosen.
                    if (Math.Abs(yValueList[pointIndex] - yValueAverage) > distanceFromAverage)
                    {
                        distanceFromAverage = Math.Abs(yValueList[pointIndex] - yValueAverage);
                        outlierIndex = pointIndex;
                    }
                }
                var outlierPoint = replicatePoints[outlierIndex];
                this.CurrentLog.Write(string.Format("Point ({0},{1}) is outlier.",
                    outlierPoint.X, outlierPoint.Y));
                removedPointIndexes.Add(outlierPoint.Index - 1);
                // The point list and value list are removed at the same index so they stay
                // aligned.
                replicatePoints.RemoveAt(outlierIndex);

                // Update %CV
                yValueList.RemoveAt(outlierIndex);
                localOutliersToRemove--;
                pcv = StatisticHelpers.SamplePercentageCV(yValueList);
                pcvComparisonString = pcv > PcvThreshold ? AboveThresholdSymbol : BelowThresholdSymbol;
                var initialPcvLogSymbol =
                    (pcv > PcvThreshold && localOutliersToRemove > 0 && yValueList.Count > 2)
                    ? "New"
                    : "Final";

                // With two values left the loop exits; while removals are still allowed and the
                // %CV is still above the threshold, this flag marks the final pass where both
                // remaining points are dropped as well.
                var removalOverride = yValueList.Count == 2 && localOutliersToRemove > 0 && pcv > PcvThreshold;
                if (removalOverride)
                {
                    // The label is forced to "New" here because the two remaining points are about
                    // to be removed.
                    initialPcvLogSymbol = "New";
                }
                this.CurrentLog.Write(string.Format("{0} %CV: {1} is {2} {3}",
                    initialPcvLogSymbol, pcv.SignificantFigures(6, CultureHolder.Culture), pcvComparisonString,
                    string.Format("threshold ({0})", PcvThreshold)));

                // If only 2 points are deemed outliers based on poor %CV - then remove both points
                if (removalOverride)
                {
                    // Both remaining points are added even if this exceeds the configured limit,
                    // so up to limit plus one indexes can be returned.
                    foreach (var point in replicatePoints)
                    {
                        removedPointIndexes.Add(point.Index - 1);
                    }
                    this.CurrentLog.Write(string.Format("The %CV exceeds threshold ({0}) with 2 points. Both points are removed.", PcvThreshold));
                                       
                }
            }

            return removedPointIndexes;
        }

        /// <summary>
        /// Calculates the transform settings.
        /// </summary>
        /// <param name="failureReason">The failure reason.</param>
        /// <returns>True if the settings are valid.</returns>
        protected override bool ValidateSettingsCore(out string failureReason)
        {
            failureReason = null;
            // The settings are always reported valid; bad or missing values fall back to defaults
            // instead of failing.
            OutliersToRemove = GetOutliersToRemove();
            PcvThreshold = GetValidPcvThreshold();
            return true;
        }

        /// <summary>
        /// Calculates and returns the number of outliers to remove.
        /// </summary>
        /// <returns>The number of outliers to remove.</returns>
        private int GetOutliersToRemove()
        {
            // A negative or unspecified count falls back to the default of 1; zero is accepted and
            // disables removal.
            if (TransformSettings.OutliersToRemoveSpecified && TransformSettings.OutliersToRemove >= 0)
            {
                return TransformSettings.OutliersToRemove;
            }
            return DefaultOutliersToRemove;
        }

        /// <summary>
        /// Gets a valid PCV threshold from transform settings.
        /// </summary>
        /// <returns>%CV Threshold</returns>
        private double GetValidPcvThreshold()
        {
            double pcvThreshold;
            if (!String.IsNullOrEmpty(TransformSettings.PCVThreshold))
            {
                // Parsing uses the current culture, and unparseable text quietly falls back to the
                // default threshold of 15.
                if (!Double.TryParse(TransformSettings.PCVThreshold, out pcvThreshold))
                {
                    pcvThreshold = DefaultPcvThreshold;
                }
            }
            else
            {
                pcvThreshold = DefaultPcvThreshold;
            }
            return pcvThreshold;
        }

        /// <summary>
        /// Enumerates the transform settings.
        /// </summary>
        protected override IEnumerable<string> EnumerateTransformSettings()
        {
            foreach (var setting in base.EnumerateTransformSettings())
                yield return setting;

            // These values are only set by ValidateSettingsCore, so before it runs they read as
            // zero.
            yield return String.Format("Outliers to Remove: {0}", OutliersToRemove);
            yield return String.Format("%CV Threshold: {0}", PcvThreshold);
        }

        /// <summary>
        /// Creates an analysis control.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        public override AnalysisControl CreateAnalysisControl(string id)
        {
            return this.BuildAnalysisControl(id,
                "Outlier Removal for Horizontal", "Position", true);
         }

        #endregion
    }
}
