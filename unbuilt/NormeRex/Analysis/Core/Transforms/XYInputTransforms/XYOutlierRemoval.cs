/*
 * Flags outliers within each position by fitting straight lines to sliding windows of points and
 * comparing each point with its fitted value. CalculatePosition keeps only used, unflagged points,
 * copies them to the output, collects the outlier indices and applies them, then builds chart
 * series, annotations and a summary for the position. ValidateTransformSettings resolves the
 * threshold and window size, falling back to defaults when a setting is missing or invalid. A
 * failed regression on any window stops the transform with a configuration exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Transforms;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace NormeRex.Analysis.Core.Transforms.XYInputTransforms
{
    internal sealed class XYOutlierRemoval : XYOutlierRemovalBase<TransformSettingsXYOutlierRemoval>
    {
        /// <summary>
        /// A percentage error at or above this value marks a point as an outlier.
        /// </summary>
        private const double ThresholdDefault = 15;
        private const int NumRegressionPointsDefault = 3;

        /// <summary>
        /// Set only in ValidateTransformSettings; until that runs, both properties hold 0.
        /// </summary>
        private double Threshold { get; set; }
        private int NumRegressionPoints { get; set; }

        public XYOutlierRemoval(Transform transform, ITransformContext transformContext) : base(transform, transformContext)
        {
        }

        // This transform is called per position
        protected override void CalculatePosition(IMatrix<double> output, int zPositionIndex, IReadOnlyList<XYDataPoint> dataPointsAll)
        {
            // Outlier detection and output copying see only used, unflagged points. The unused
            // points are kept aside for charting.
            var outputData = dataPointsAll.Where(point => point.IsUsed && !point.IsFlagged).ToArray();
            CopyUsedData(output, zPositionIndex, outputData);
            var flagged = CalculateOutlierIndices(outputData);
            ApplyOutliers(output, zPositionIndex, flagged);

            // The below is only required for charting
            var position = LayoutDetails.GetPositionId(zPositionIndex);
            var dataNotUsed = dataPointsAll.Where(point => !point.IsUsed).ToList();

            AddDataToAnalysisControl(outputData, dataNotUsed, position, zPositionIndex, flagged);
        }

        private List<int> CalculateOutlierIndices(IReadOnlyList<XYDataPoint> data)
        {
            var flagged = new List<int>();
            // A point can fall in several windows. The Contains check below keeps each index in
            // the list only once, even when several fits flag it.
            foreach (var regressionData in GetSequentialAdjacentDataSets(data, NumRegressionPoints))
            {
                double slope;
                double intercept;

                if (!CalculateLinearRegression(regressionData, out slope, out intercept)) throw GetInvalidTransformConfigurationException("Failed to calculate the linear regression parameters for the given input data.");

                foreach (var point in regressionData)
                {
                    var expectedY = slope * point.X + intercept;
                    var actualY = point.Y;
                    // The error is measured relative to the actual Y. Example: expected 115
                    // against actual 100 gives 15, which meets the default threshold of 15, while
                    // expected 90 against 100 gives -10 and the point is kept. An actual Y of 0
                    // gives an infinite error when expected is non-zero, which is flagged, and NaN
                    // when both are 0, which is not flagged.
                    var percErr = 100 * ((expectedY / actualY) - 1);

                    if (Math.Abs(percErr) >= Threshold && !flagged.Contains(point.Index - 1))
                        // index is minus 1 because we add this value to point indexes
                        flagged.Add(point.Index - 1);
                }
            }

            return flagged;
        }

        private static IEnumerable<XYDataPoint> GetNextItems(IReadOnlyList<XYDataPoint> dataPoints, int startIndex, int numItems)
        {
            // Walks forward from startIndex, skipping flagged and unused points, until numItems
            // points are collected or the list ends. A window can therefore span more than
            // numItems entries of the list.
            for (int i = 0, count = 0; count != numItems && (startIndex + i) < dataPoints.Count; i++)
            {
                // Flagged inputs are already counted for
                if (dataPoints[startIndex + i].IsFlagged) continue;
                if (!dataPoints[startIndex + i].IsUsed) continue;

                count++;
                yield return dataPoints[startIndex + i];
            }
        }

        private IEnumerable<List<XYDataPoint>> GetSequentialAdjacentDataSets(IReadOnlyList<XYDataPoint> dataPoints, int numRegressionPoints)
        {
            var pointsLength = dataPoints.Count;
            // Produces one window per start index. Example: 5 points with 3 per window give starts
            // 0, 1 and 2. When there are fewer points than the window size, this count is zero or
            // negative, nothing is yielded, and no outliers are found.
            var numLinearRegressions = pointsLength - numRegressionPoints + 1;

            for (int i = 0; i < numLinearRegressions; i++)
            {
                var curDataPoints = GetNextItems(dataPoints, i, numRegressionPoints).ToList();
                if (curDataPoints.Count == numRegressionPoints)
                    yield return curDataPoints;
                else
                {
                    // Later starts have no more points left than this one, so once one window
                    // comes up short, every later window would too, and enumeration ends here.
                    yield break;
                }
            }
        }

        /// <summary>
        /// Calculate the slope and intercept from simple linear regression
        /// </summary>
        /// <param name="dataPoints">The x values to use for linear regression.</param>
        /// <param name="slope">The calculated slope</param>
        /// <param name="intercept">The calculated intercept</param>
        /// <returns>True if successful, false otherwise</returns>
        private static bool CalculateLinearRegression(List<XYDataPoint> dataPoints, out double slope, out double intercept)
        {
            // The out parameters are set to 0 up front so they are also assigned on the failure
            // path.
            slope = intercept = 0;

            var fitJob = new NormeRex.CurveFits.Fits.LinearRegression(new NormeRex.CurveFits.Data.CurveFitData(dataPoints.Select(point => new NormeRex.CurveFits.Data.CurveFitData.CurveFitDataPoint(point.X, point.Y))), null);
            var fitResult = fitJob.Fit();

            if (fitResult.Success)
            {
                // The fit reports its parameters by name: m is read as the slope and c as the
                // intercept.
                slope = fitResult.Fit.FitParameters.ByParameter("m").Value;
                intercept = fitResult.Fit.FitParameters.ByParameter("c").Value;

                return true;
            }

            return false;
        }

        protected override bool ValidateTransformSettings(out string errorMessage)
        {
            errorMessage = default(string);

            // Always returns true. Its real job is resolving Threshold and NumRegressionPoints,
            // which CalculatePosition and EnumerateTransformSettings read.
            Threshold = GetThreshold();
            NumRegressionPoints = GetNumRegressionPoints();

            return true;
        }

        private double GetThreshold()
        {
            double threshold;
            // Null, empty or unparsable text all give ThresholdDefault. Parsing uses
            // double.TryParse, so the current culture decides the number format.
            if (!string.IsNullOrEmpty(TransformSettings.Threshold))
            {
                if (!double.TryParse(TransformSettings.Threshold, out threshold))
                {
                    //invalid threshold
                    threshold = ThresholdDefault;
                }
            }
            else
            {
                //no threshold
                threshold = ThresholdDefault;
            }
            return threshold;
        }
        

        private int GetNumRegressionPoints()
        {
            // A line needs at least two points, so unspecified or smaller values fall back to 3. A
            // setting of 1 gives 3, and 5 stays 5.
            if (!TransformSettings.NumRegressionPointsSpecified || TransformSettings.NumRegressionPoints < 2)
                return NumRegressionPointsDefault;
            
            return TransformSettings.NumRegressionPoints;
        }

        protected override IEnumerable<string> EnumerateTransformSettings()
        {
            foreach (var transformSetting in base.EnumerateTransformSettings())
            {
                yield return transformSetting;
            }

            yield return $"Number of Regression Points: {NumRegressionPoints}";
            yield return $"Threshold: {Threshold}";
        }

        private void AddDataToAnalysisControl(
            List<XYDataPoint> data,
            List<XYDataPoint> dataNotUsed,
            string position,
            int zSeriesNum,
            List<int> flagged)
        {
            // A description
            if (flagged.Count == 0)
            {
                AddDescription(position, "No outliers detected.");

            }
            else if (flagged.Count == 1)
            {
                AddDescription(position, $"{flagged.Count} outlier removed.");
            }
            else
            {
                AddDescription(position, $"{flagged.Count} outliers removed.");
            }
            // The series points
            AddSeriesForPosition(dataNotUsed, position, PointType.Unused, zSeriesNum, InputMatrix.ZIndex);
            // Add the annotation for the unincluded points
            AddAnnotation(dataNotUsed.FirstOrDefault(), position, UnusedSeriesAnnotationName, PointType.Unused);

            // Points are split using the same Index minus 1 key used when flagging, so the outlier
            // series matches the indices applied to the output.
            var normalData = data.Where(p => (!flagged.Contains(p.Index - 1))).ToList();
            var outlierData = data.Where(p => flagged.Contains(p.Index - 1)).ToList();
            AddSeriesForPosition(normalData, position, PointType.Normal, zSeriesNum, OutputMatrix.ZIndex);
            AddAnnotation(normalData.FirstOrDefault(), position, flagged.Count > 0 ? "Outliers Removed" : "No outliers detected", PointType.Normal);

            // Add the series points for outliers now
            AddSeriesForFlaggedPoints(outlierData, position, zSeriesNum);
            // Add any movable x axis lines
            AddXMovableAxis(position, XMin, zSeriesNum, true);
            // XMin and XMax come from the base class and hold the bounds from the most recent
            // CalculateDataPointsForPosition call.
            AddXMovableAxis(position, XMax, zSeriesNum, false);
        }

        public override AnalysisControl CreateAnalysisControl(string id)
        {
            return GetAnalysisControl(id, "Outlier Removal", "Position", true);
        }
    }
}
