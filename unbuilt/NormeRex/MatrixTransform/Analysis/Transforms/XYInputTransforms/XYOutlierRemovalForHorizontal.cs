/*
 * Flags replicate outliers in each used position of a 1D or 2D matrix and returns a copy of the
 * input with those points marked as flagged. For every position with at least two used points, the
 * point farthest from the mean is dropped again and again while the sample %CV stays above a
 * threshold, up to a set count of removals. ValidateTransformSettings is the only code that sets
 * the removal count and threshold read by GetCalculatedMatrix, falling back to 1 and 15. Each
 * position's result goes to the analysis control through AddDataToAnalysisControl, and excluded
 * results are merged back in at the end.
 */
namespace NormeRex.MatrixTransform.Analysis.Transforms.XYInputTransforms
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using NormeRex.Data;
    using NormeRex.Data.Helpers;
    using NormeRex.Data.Layout;
    using NormeRex.Data.Pmc;
    using NormeRex.Data.Xml;
    using NormeRex.MatrixTransform.Analysis.Helpers;
    using NormeRex.MatrixTransform.Analysis.Logger;

    /// <summary>
    /// Outlier removal transformation
    /// </summary>
    public class XYOutlierRemovalForHorizontal : XYInputBase
        {
        /// <summary>
        /// Used when OutliersToRemove is not specified or is negative; zero is kept as a valid
        /// setting.
        /// </summary>
        private const int OutliersToRemoveDefault = 1;
        /// <summary>
        /// Used when PCVThreshold is null, empty or cannot be parsed as a double.
        /// </summary>
        private const double PCVThresholdDefault = 15;

        /// <summary>
        /// Most removal passes per position; zero means no point is removed and only the %CV is
        /// logged.
        /// </summary>
        private int _outliersToRemove;
        /// <summary>
        /// Compared with a strict greater-than, so a %CV equal to the threshold stops removal.
        /// </summary>
        private double _pcvThreshold;

        /// <summary>
        /// Symbols written into the log lines that compare the %CV with the threshold.
        /// </summary>
        private const string MoreSign = ">";
        private const string LessSign = "<";

        /// <summary>
        /// Initializes a new instance of the XYOutlierRemovalForHorizontal class.
        /// </summary>
        /// <param name="transform">The analysis settings of the matrix analysis transform.</param>
        /// <param name="layoutDetails">The layout for the defined of the assay.</param>
        public XYOutlierRemovalForHorizontal(MatrixTransformAnalysisTransformsTransform transform, NormeRex.Data.Layout.LayoutDetails.Layout layoutDetails)
            : base(transform, layoutDetails)
        {
        }

        /// <summary>
        /// Main transformation method.
        /// </summary>
        /// <param name="matrix">Matrix to be checked for outliers.</param>
        /// <returns>Matrix with outliers flagged.</returns>
        protected override IMatrix<double> GetCalculatedMatrix(dynamic matrix)
        {
            // Clone matrix
            dynamic workingMatrix = MatrixHelper.GetEmptyMatrix(matrix);
            // Fixes the shape for every later branch, which picks Point1D or Point2D handling from
            // this flag.
            bool isMatrix1D = workingMatrix is Matrix1D<double>;

            // Copy all not used values to working matrix
            if (isMatrix1D)
            {
                Matrix1D<double> x = workingMatrix as Matrix1D<double>;
                Matrix1D<double> y = matrix as Matrix1D<double>;
                // Copies indices 0 to y.Count-1 from the input into the empty working matrix
                // before any flagging, so the flagging below works on copied entries rather than
                // on the input.
                MatrixHelper.CopyValuesFromMatrix(x, y, Enumerable.Range(0, y.Count), false);
            }
            else
            {
                Matrix2D<double> x = workingMatrix as Matrix2D<double>;
                Matrix2D<double> y = matrix as Matrix2D<double>;
                MatrixHelper.CopyValuesFromMatrix(x, y, Enumerable.Range(0, y.Count), false);
            }

            // Loop through all positions
            foreach (int nPosition in GetAllUsedPosition().ToList())
            {
                // Matrix positions are zero-based while layout position IDs start at 1, hence the
                // +1.
                string position = LayoutDetails.GetPositionId((uint)(nPosition + 1));

                // Positions that fail this check are skipped entirely and get no description or
                // series in the analysis control.
                if (!CheckPositionNotFlaggedAndHasPoints(matrix[nPosition], workingMatrix[nPosition], position))
                {
                    continue;
                }

                List<DataPoint> allPoints = this.CalculateDatapointsForPositions(matrix, nPosition, position, false);

                // Only used points can be outlier candidates; unused points are kept apart and
                // drawn as their own series.
                List<DataPoint>
                    pointsNotUsed = allPoints.Where(point => !point.IsUsed).ToList(),
                    pointsInput = allPoints.Where(point => point.IsUsed).ToList();
                // Holds zero-based point indices; DataPoint.Index starts at 1, which is why every
                // lookup subtracts 1.
                List<int> pointsFlagged = new List<int>();

                // Perform check if there is data to work on
                if (pointsInput.Count < 2)
                {
                    // With fewer than two used points no %CV is computed, nothing is flagged and
                    // the position gets no analysis control data.
                    Logger.WriteCalculationLog(
                        string.Format(
                            "Replicate outlier removal is skipped for {0} because there is only {1} not-flagged points in the position.",
                            position,
                            pointsInput.Count), AnalysisLoggerLevel.Summary);
                    continue;
                }

                int innerLoop = _outliersToRemove;
                List<double> yValues = pointsInput.Select(p => p.Y).ToList();
                double pcv = Data.StatisticHelpers.SamplePercentageCV(yValues);
                string sign = pcv > _pcvThreshold ? MoreSign : LessSign;

                // Uses the same condition as the loop below, so the label reads "Initial" only
                // when at least one removal will happen.
                string calcOn = pcv > _pcvThreshold && innerLoop > 0 && yValues.Count > 2 ? "Initial" : "Final";
                Logger.WriteCalculationLog(
                        string.Format("{0} %CV: {1} (of {2} values) is {3} threshold ({4})",
                                      calcOn,
                                      NumericalFormatting.SignificantFigures(pcv),
                                      position,
                                      sign,
                                      _pcvThreshold),
                        AnalysisLoggerLevel.Detailed);

                // Get biggest difference from average
                while (pcv > _pcvThreshold && innerLoop > 0 && yValues.Count > 2)
                {
                    // Example: Y values 10, 11, 12, 30 give a mean of 15.75 and deviations 5.75,
                    // 4.75, 3.75, 14.25, so index 3 (value 30) is chosen; the strict greater-than
                    // keeps the earlier index on a tie.
                    double delta = 0;
                    int index = 0;
                    double average = yValues.Average();
                    for (int i = 0; i < yValues.Count; ++i)
                    {
                        if (Math.Abs(yValues[i] - average) > delta)
                        {
                            delta = Math.Abs(yValues[i] - average);
                            index = i;
                        }
                    }

                    Logger.WriteCalculationLog(
                        string.Format("Point ({0},{1}) is outlier.", pointsInput[index].X, pointsInput[index].Y),
                        AnalysisLoggerLevel.Detailed);
                    // pointsInput and yValues are removed from at the same index so the two lists
                    // stay aligned for the next pass.
                    pointsFlagged.Add(pointsInput[index].Index - 1);
                    pointsInput.RemoveAt(index);
                    yValues.RemoveAt(index);
                    --innerLoop;

                    pcv = Data.StatisticHelpers.SamplePercentageCV(yValues);
                    sign = pcv > _pcvThreshold ? MoreSign : LessSign;

                    calcOn = pcv > _pcvThreshold && innerLoop > 0 && yValues.Count > 2 ? "New" : "Final";

                    // Example: two removals allowed and values 10, 20, 100: 100 is removed, then
                    // 10 and 20 give a %CV near 47, above 15, with one pass left, so both are
                    // flagged too and three points are flagged in all; the loop then ends because
                    // only two values remain.
                    bool pointDataOutOfScope = pcv > _pcvThreshold && yValues.Count == 2 && innerLoop > 0;
                    if (pointDataOutOfScope)
                    {
                        calcOn = "New";
                    }

                    Logger.WriteCalculationLog(
                        string.Format("{0} %CV: {1} (of {2} values) is {3} threshold ({4})",
                                      calcOn,
                                      NumericalFormatting.SignificantFigures(pcv),
                                      position,
                                      sign,
                                      _pcvThreshold),
                        AnalysisLoggerLevel.Detailed);

                    // The remaining points are not removed from pointsInput, but the loop still
                    // ends because yValues has only two entries.
                    if (pointDataOutOfScope)
                    {
                        foreach (DataPoint dp in pointsInput)
                        {
                            pointsFlagged.Add(dp.Index - 1);
                        }

                        Logger.WriteCalculationLog(
                            string.Format(
                                        "The %CV exceeds threshold ({0}) with 2 points. Both points are removed.",
                                        _pcvThreshold),
                            AnalysisLoggerLevel.Summary);
                    }
                }

                // Point used points for analysis control
                pointsInput = allPoints.Where(point => point.IsUsed).ToList();
                // pointsInput has just been rebuilt from allPoints because the loop removed
                // entries; every used point is checked and the flagged ones are marked on the
                // DataPoint objects passed to the analysis control.
                foreach (DataPoint dataPoint in pointsInput)
                {
                    if (pointsFlagged.Contains(dataPoint.Index - 1))
                    {
                        dataPoint.IsFlagged = true;
                    }
                }

                // Replace flagged results with default if any
                foreach (int iPosition in pointsFlagged)
                    {
                    // A new point replaces the entry with the same value and the flag set; Point1D
                    // carries only Value, Point2D carries X and Y.
                    if (isMatrix1D)
                    {
                        // Multiple Line
                        workingMatrix[nPosition][iPosition] = new Point1D<double>(workingMatrix[nPosition][iPosition].Value, true);
                    }
                    else
                    {
                        // Spreadsheet
                        workingMatrix[nPosition][iPosition] = new Point2D<double>(workingMatrix[nPosition][iPosition].X, workingMatrix[nPosition][iPosition].Y, true);
                    }
                }

                Logger.WriteCalculationLog(string.Format("Position {0}, {1} outliers flagged.", position, pointsFlagged.Count), AnalysisLoggerLevel.Summary);
                // Gets every used point plus the flagged indices, and splits them into kept and
                // flagged series itself.
                AddDataToAnalysisControl(pointsInput, pointsNotUsed, position, nPosition, pointsFlagged);
            }

            // Check if copied to back to single variable
                if (isMatrix1D)
                {
                // Copy Filtered Results to Results
                // Multiple Line
                Matrix1D<double> copyTo = (Matrix1D<double>)workingMatrix;
                // The cast to Matrix1D selects the one-dimensional overload of AddExcludedResults,
                // and its result replaces the working matrix that is returned.
                workingMatrix = MatrixHelper.AddExcludedResults(
                    copyTo,
                    (Matrix1D<double>)matrix,
                    GetExcludedResults(),
                    GetExcludedPosition());
            }
                else
                {
                // Spreadsheet
                Matrix2D<double> copyTo = (Matrix2D<double>)workingMatrix;
                // Same merge for the two-dimensional case, using the Matrix2D overload.
                workingMatrix = MatrixHelper.AddExcludedResults(
                    copyTo,
                    (Matrix2D<double>)matrix,
                    GetExcludedResults(),
                    GetExcludedPosition());
                }

            // Return result matrix
            return workingMatrix;
        }

        /// <summary>
        /// Validate the setting.
        /// </summary>
        /// <returns>True if the settings are valid.</returns>
        protected override bool ValidateTransformSettings()
            {
            // Check if we have the right kind of settings
            if (!ValidateSettingsOfType<MatrixTransformAnalysisTransformsTransformSettingsXYOutlierRemovalForHorizontal>())
                {
                // With the wrong settings type the removal count and threshold fields are not set
                // from settings.
                return false;
                }

            MatrixTransformAnalysisTransformsTransformSettingsXYOutlierRemovalForHorizontal settings =
                ReductionSettings as MatrixTransformAnalysisTransformsTransformSettingsXYOutlierRemovalForHorizontal;

            // Process outliers
            _outliersToRemove = settings.OutliersToRemoveSpecified && settings.OutliersToRemove >= 0 ? settings.OutliersToRemove : OutliersToRemoveDefault;

            // Process Threshold
            if (!string.IsNullOrEmpty(settings.PCVThreshold))
                {
                // TryParse without a culture argument uses the current culture; text that fails to
                // parse falls back to the default threshold.
                if (!double.TryParse(settings.PCVThreshold, out _pcvThreshold))
                    {
                    _pcvThreshold = PCVThresholdDefault;
                    }
                }
            else
                {
                _pcvThreshold = PCVThresholdDefault;
                }

            // Once the settings type matches, bad values fall back to defaults instead of failing
            // validation.
            return true;
            }

        /// <summary>
        /// Prepare data for the analysis control.
        /// </summary>
        /// <param name="data">Calculate Data (removed points + valid points).</param>
        /// <param name="dataNotUsed">Points that a not allowed to be used in the calculation.</param>
        /// <param name="position">The calculated position.</param>
        /// <param name="zSeriesNum">The current loop number for position.</param>
        /// <param name="flagged">The number of flagged values.</param>
        private void AddDataToAnalysisControl(List<DataPoint> data, List<DataPoint> dataNotUsed, string position, int zSeriesNum, List<int> flagged)
        {
            // Check the number of flagged outliers
            if (flagged.Count == 0)
            {
                // The wording depends on the count: none, singular or plural.
                AddDescription(position, "No outliers detected.");
            }
            else if (flagged.Count == 1)
            {
                AddDescription(position, string.Format("{0} outlier removed.", flagged.Count));
            }
            else
            {
                AddDescription(position, string.Format("{0} outliers removed.", flagged.Count));
            }

            // Unused points go on the X-axis series, with the unused annotation tied to the first
            // of them.
            AddSeriesForPosition(dataNotUsed, position, PointType.XAxis, zSeriesNum);
            AddAnnotation(dataNotUsed.FirstOrDefault(), position, UnusedSeriesAnotationName, PointType.XAxis);

            // Create datasets
            List<DataPoint> inputresults = data.Where(p => !flagged.Contains(p.Index - 1)).ToList(),
                            flaggedresults = data.Where(p => flagged.Contains(p.Index - 1)).ToList();

            // Add Series
            AddSeriesForPosition(inputresults, position, PointType.YAxis, zSeriesNum);
            // FirstOrDefault gives null when every used point was flagged, as in the two-point
            // case above.
            AddAnnotation(inputresults.FirstOrDefault(), position, flagged.Count > 0 ? "Outliers Removed" : "No outliers detected", PointType.YAxis);

            // Flagged points are shown as a separate read-only series.
            AddSeriesForPositionReadOnly(flaggedresults, position, zSeriesNum);

            // axises
            AddXMovableAxis(position, XMin, zSeriesNum, true);
            AddXMovableAxis(position, XMax, zSeriesNum, false);
        }

        /// <summary>
        /// Create a new  analysis control for this analysis settings.
        /// </summary>
        /// <param name="id">The unique id for the analysis control.</param>
        /// <returns>The instance of the created analysis control.</returns>
        public override AnalysisControl CreateAnalysisControl(string id)
            {
            // Builds the control with the title "Outlier Removal for Horizontal" and "Position" as
            // the position label.
            return GetAnalysisControl(id, "Outlier Removal for Horizontal", "Position", true);
        }
        }
}
