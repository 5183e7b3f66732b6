/*
 * Removes a baseline from the XY data of each used matrix position and writes the corrected points
 * into a new matrix of the same shape. ValidateTransformSettings stores the chosen method in
 * _correctionMethod, so it has to run before GetCalculatedMatrix. For each position,
 * GetCalculatedMatrix takes its used, unflagged points. It then either subtracts one background
 * value (the average over an index range, or the average of the N lowest Y values) or rescales the
 * points to 0–100 between the averages of the N1 lowest and N2 highest Y values. Corrected points
 * go to the output matrix and to analysis-control series, and excluded results are merged in last.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Helpers;
using NormeRex.Data.Layout;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.Helpers;
using NormeRex.MatrixTransform.Analysis.Logger;
using NormeRex.MatrixTransform.Analysis.Results;
using NormeRex.MatrixTransform.Analysis.Results.AnalysisControlResults;
using NormeRex.MatrixTransform.Analysis.Results.AnalysisControlResults.XYResults;
using NormeRex.MatrixTransform.Analysis.XYExtraction;
using NormeRex.MatrixTransform.Analysis.XYExtraction.XYExtractionSettings;

namespace NormeRex.MatrixTransform.Analysis.Transforms.XYInputTransforms
{
    public class XYBaselineCorrection : XYInputBase
    {
        /// <summary>
        /// Assigned only in ValidateTransformSettings; until that runs it holds the enum's default
        /// value, and every calculation branch switches on it.
        /// </summary>
        private MatrixTransformAnalysisTransformsTransformSettingsXYBaselineCorrectionMethod _correctionMethod;
        #region Constructors
        public XYBaselineCorrection(MatrixTransformAnalysisTransformsTransform transform, Data.Layout.LayoutDetails.Layout layoutDetails)
            : base(transform, layoutDetails)
        {
        }
        #endregion

        #region Methods
        protected override IMatrix<double> GetCalculatedMatrix(dynamic matrix)
        {
            // Starts from an empty matrix shaped like the input; only positions handled in the
            // loop receive calculated points or flags.
            dynamic calculatedMatrix = MatrixHelper.GetEmptyMatrix(matrix);
            foreach (int pos in GetAllUsedPosition().ToList())
            {
                // The loop index is 0-based, while the position id lookup takes a 1-based number,
                // so index 0 maps to position 1.
                var posStr = LayoutDetails.GetPositionId((uint)(pos + 1));
                // A position that fails this check is skipped without any calculation or plotting.
                if (!CheckPositionNotFlaggedAndHasPoints(matrix[pos], calculatedMatrix[pos], posStr))
                {
                    continue;
                }
                List<DataPoint> data = CalculateDatapointsForPositions(matrix, pos, posStr, false);
                // Points without IsUsed go into usefulpoints and are later plotted as the Ignored
                // series. Points with IsUsed go into ignored and are plotted as the Raw series.
                var usefulpoints = data.Where<DataPoint>((point) => !point.IsUsed).ToList<DataPoint>();
                var ignored = data.Where<DataPoint>((point) => point.IsUsed).ToList<DataPoint>();
                // Only these used, unflagged points feed the background calculation and receive
                // corrected values.
                var usedpoints = data.Where<DataPoint>((point) => point.IsUsed && (!point.IsFlagged)).ToList();
                if (usedpoints.Count > 0)
                {
                    List<DataPoint> data2 = null;
                    switch (_correctionMethod)
                    {
                        case MatrixTransformAnalysisTransformsTransformSettingsXYBaselineCorrectionMethod.AverageBetweenX1AndX2Method:
                        case MatrixTransformAnalysisTransformsTransformSettingsXYBaselineCorrectionMethod.AverageOfNLowestMethod:
                            // Both averaging methods share one subtraction routine; which average
                            // is used is decided again inside TryGetBackgroundValue.
                            if (!RemoveBackgroundValue(usedpoints, posStr, calculatedMatrix, pos, out data2))
                            {
                                // This continue applies to the foreach, moving to the next
                                // position; the called method has already flagged this output
                                // position and logged why.
                                continue;
                            }
                            break;
                        case MatrixTransformAnalysisTransformsTransformSettingsXYBaselineCorrectionMethod.ProportionalN1LowestAndN2HighestMethod:
                            if (!RemoveProportionalBackgroundValue(usedpoints, posStr, calculatedMatrix, pos, out data2))
                            {
                                continue;
                            }
                            break;
                    }
                    // A method value not listed in the switch leaves data2 null. The
                    // null-conditional comparison then yields false, so nothing is plotted for
                    // that position.
                    if (data2?.Count > 0)
                    {
                        AddDataToAnalysisControl(ignored, data2, usefulpoints, posStr, pos);
                    }
                }
                else 
                {
                    Logger.WriteCalculationLog($"Position {posStr} has no value.", AnalysisLoggerLevel.Detailed);
                    // With no used, unflagged points there is nothing to correct, so the output
                    // position is flagged instead.
                    calculatedMatrix[pos].IsFlagged = true;
                }
            }
            //Add excluded results
            if (matrix is Matrix1D<double>)
            {
                // The runtime type of the input picks the matching AddExcludedResults overload.
                // Any input that is not 1D is cast to 2D, and that cast throws for any other type.
                Matrix1D<double> calc = (Matrix1D<double>)calculatedMatrix;
                calculatedMatrix = MatrixHelper.AddExcludedResults(calc, (Matrix1D<double>)matrix,GetExcludedResults(), GetExcludedPosition());
            }
            else
            {
                Matrix2D<double> calc = (Matrix2D<double>)calculatedMatrix;
                calculatedMatrix = MatrixHelper.AddExcludedResults(calc, (Matrix2D<double>)matrix, GetExcludedResults(), GetExcludedPosition());
            }
            return calculatedMatrix;
        }
            
        /// <summary>
        /// Rescales each point linearly so the lower background maps to 0 and the upper to 100. It
        /// returns false, with the output position flagged, when the two backgrounds cannot be
        /// found.
        /// </summary>
        private bool RemoveProportionalBackgroundValue(List<DataPoint> data, string position, dynamic outMatrix, int posIndex, out List<DataPoint> calcPoints)
        {
            calcPoints = new List<DataPoint>();
            var dataLowest = double.NaN;
            var dataHighest = double.NaN;
            //Get background
            if (!ProportionalN1LowestAndN2Highest(data, position, out dataLowest, out dataHighest))
            {
                Logger.WriteCalculationLog($"Output matrix position {position} point is flagged.", AnalysisLoggerLevel.Detailed);
                outMatrix[posIndex].IsFlagged = true;
                return false;
            }
            Logger.WriteCalculationLog($"Lower background value = {dataLowest}, Highest = {dataHighest} for position {position}", AnalysisLoggerLevel.Detailed);
            // Always positive here: an average of the lowest values cannot exceed an average of
            // the highest, and equal averages are rejected before this point.
            var fullScale = dataHighest - dataLowest;
            for (int i = 0; i < data.Count; i++)
            {
                DataPoint point = data[i];
                // Example: lower 10, upper 60, Y = 35 gives (35 - 10) / 50 * 100 = 50.
                double yValue = (point.Y - dataLowest) / fullScale * 100.0;
                // Points below the lower average or above the upper average would fall outside
                // 0–100; for example, Y = 5 gives -10 and is clamped to 0.
                if (yValue < 0) { yValue = 0; } 
                if (yValue > 100) { yValue = 100; }
                // The new points are renumbered 0, 1, 2… in list order rather than keeping the
                // input indexes.
                calcPoints.Add(new DataPoint(i, point.X, yValue, true, false));
                MatrixHelper.AddCalculatedPoint(typeof (MatrixHelper), outMatrix, new List<int> {posIndex}, point.X, yValue,
                    point.IsFlagged || !point.IsUsed);
                Logger.WriteCalculationLog(
                    $"Position {position} input point value y = {point.Y}, calculated {(yValue)}",
                    AnalysisLoggerLevel.Detailed);
            }
            return true;
        }

        /// <summary>
        /// Subtracts one background value from every point's Y, so values can become negative;
        /// there is no clamping, unlike the proportional method.
        /// </summary>
        private bool RemoveBackgroundValue(List<DataPoint> data, string position, dynamic outMatrix, int posIndex, out List<DataPoint> calcPoints)
        {
            calcPoints = new List<DataPoint>();
            var data2 = (double)0.0;
            //Get background
            if (!TryGetBackgroundValue(data, position, out data2))
            {
                Logger.WriteCalculationLog($"Output matrix position {position} point is flagged.", AnalysisLoggerLevel.Detailed);
                outMatrix[posIndex].IsFlagged = true;
                return false;
            }
            Logger.WriteCalculationLog($"Background value for position {position} = {data2}", AnalysisLoggerLevel.Detailed);
            for (int i = 0; i < data.Count; i++)
            {
                DataPoint point = data[i];
                // Example: background 4 and Y = 9 give a corrected value of 5.
                var yValue =point.Y - data2;
                calcPoints.Add(new DataPoint(i, point.X, yValue, true, false));
                MatrixHelper.AddCalculatedPoint(typeof(MatrixHelper), outMatrix, new List<int> {posIndex}, point.X, yValue,
                    point.IsFlagged || !point.IsUsed);
                Logger.WriteCalculationLog(
                    $"Position {position} input point value y = {point.Y}, calculated {point.Y} - {data2} = {yValue}",
                    AnalysisLoggerLevel.Detailed);

            }
            return true;
        }

        /// <summary>
        /// Only the two averaging methods produce a single background value; any other method
        /// returns false with NaN.
        /// </summary>
        private bool TryGetBackgroundValue(List<DataPoint> data, string position, out double backgroundValue)
        {
            switch (_correctionMethod)
            {
                    case MatrixTransformAnalysisTransformsTransformSettingsXYBaselineCorrectionMethod.AverageBetweenX1AndX2Method:
                    return TryGetAverageBetweenX1AndX2(data, position, out backgroundValue);
                    case MatrixTransformAnalysisTransformsTransformSettingsXYBaselineCorrectionMethod.AverageOfNLowestMethod:
                    return TryGetAverageOfNLowest(data, position, out backgroundValue);
                default:
                    backgroundValue = double.NaN;
                    return false;
            }

          
        }

       
        /// <summary>
        /// Averages Y over points whose Index, not X, lies in the inclusive range between the two
        /// configured indexes.
        /// </summary>
        private bool TryGetAverageBetweenX1AndX2(List<DataPoint> data, string position, out double backgroundValue)
        {
            backgroundValue = double.NaN;
            // The settings are checked again at calculation time and reported per position through
            // the error and calculation logs.
            if (!(ReductionSettings.XIndex1Specified && ReductionSettings.XIndex2Specified))
            {
                WriteToErrorAndCalculationLog(
                    "Average Between X1 And X2 method required XIndex1 and XIndex2 values to be specified.", position);
                return false;
            }
            int posIndex1 = ReductionSettings.XIndex1;
            int posIndex2 = ReductionSettings.XIndex2;
            // The bounds are swapped without a temporary variable so that the range is always
            // ascending. Example: X1 = 7, X2 = 3 gives 10, then 7, then 3, so the range becomes 3
            // to 7.
            if (posIndex1 > posIndex2)
            {
                posIndex1 = posIndex1 + posIndex2;
                posIndex2 = posIndex1 - posIndex2;
                posIndex1 = posIndex1 - posIndex2;
            }
            // Example: bounds 2 and 4 select the points with indexes 2, 3 and 4 if present.
            // Indexes missing from the list, such as flagged points, simply reduce the count.
            List<DataPoint> xValRange = data.Where((p) => p.Index >= posIndex1 && p.Index <= posIndex2).ToList();
            // An empty range would make Average throw, so the position is failed instead.
            if (xValRange.Count == 0)
            {
                Logger.WriteCalculationLog($"There are no points between X1 and X2 for position {position}", AnalysisLoggerLevel.Detailed);
                return false;
            }
            backgroundValue = xValRange.Average((p) => p.Y);
            AddDescription(position, $"All points corrected by average of {xValRange.Count} points({posIndex1} - {posIndex2}) = {backgroundValue}");

            return true;
        }

        private bool TryGetAverageOfNLowest(List<DataPoint> data, string position, out double backgroundValue)
        {
            backgroundValue = double.NaN;
            if (!ReductionSettings.NSpecified)
            {
                WriteToErrorAndCalculationLog("Average Of N Lowest method required N value to be specified.", position);
                return false;
            }
            int n = ReductionSettings.N;
            // N is compared with the count of used, unflagged points only. Example: with 5 such
            // points, N = 6 is rejected.
            if (n > data.Count)
            {
                WriteToErrorAndCalculationLog("N value is bigger than non flagged position data points.", position);
                return false;
            }
            // Example: Y values 4, 9, 2, 7, 6 with N = 3 take 2, 4 and 6, giving a background of
            // 4.
            backgroundValue = data.OrderBy((p) => p.Y).Take(n).Average((p) => p.Y);
            AddDescription(position, $"All points corrected by average of {n} lowest points = {backgroundValue}");
            return true;
        }

        private bool ProportionalN1LowestAndN2Highest(List<DataPoint> data, string position, out double backgroundLower, out double backgroundHighest)
        {
            backgroundLower = double.NaN;
            backgroundHighest = double.NaN;
            if (!ReductionSettings.N1Specified && !ReductionSettings.N2Specified)
            {
                WriteToErrorAndCalculationLog("Proportional N1 Lowest And N2 Highest method required N1 and N2 value to be specified.", position);
                return false;
            }
            int n1 = ReductionSettings.N1;
            int n2 = ReductionSettings.N2;
            // Each count must fit within the used, unflagged points; the lowest and highest sets
            // may overlap when the counts are large.
            if (n1 > data.Count || n2 > data.Count)
            {
                WriteToErrorAndCalculationLog("N1 or N2 value is bigger than non flagged position data points.", position);
                return false;
            }
            // Example: Y values 10, 20, 50, 70 with N1 = 2 and N2 = 2 give a lower value of 15 and
            // an upper value of 60.
            backgroundLower = data.OrderBy((p) => p.Y).Take(n1).Average((p) => p.Y);
            backgroundHighest = data.OrderByDescending((p) => p.Y).Take(n2).Average((p) => p.Y);
            // Equal averages, for example when all Y values are the same, would make the full
            // scale zero and the rescaling divide by zero.
            if (backgroundLower == backgroundHighest)
            {
                WriteToErrorAndCalculationLog("Average of the lowest values is equal to the average of the highest values.", position);
                return false;
            }
            AddDescription(position, $"All points scaled between average of {n1} lowest points = {backgroundLower} and average of {n2} highest points = {backgroundHighest}");
            return true;
        }


        /// <summary>
        /// Confirms the settings object has the baseline-correction type, stores its method for
        /// later calculations, and checks that the parameters that method needs are marked as
        /// specified. A method not listed leaves the result true.
        /// </summary>
        protected override bool ValidateTransformSettings()
        {
            if (!ValidateSettingsOfType<MatrixTransformAnalysisTransformsTransformSettingsXYBaselineCorrection>())
            {
              return false;
            }
            var settings = (MatrixTransformAnalysisTransformsTransformSettingsXYBaselineCorrection)ReductionSettings;
            _correctionMethod = settings.Method;
            bool isValid = true;
            switch (_correctionMethod)
            {
                    case MatrixTransformAnalysisTransformsTransformSettingsXYBaselineCorrectionMethod.AverageBetweenX1AndX2Method:
                    isValid = settings.XIndex1Specified && settings.XIndex2Specified;
                    break;
                    case MatrixTransformAnalysisTransformsTransformSettingsXYBaselineCorrectionMethod.AverageOfNLowestMethod:
                    isValid = settings.NSpecified;
                    break;
                    case MatrixTransformAnalysisTransformsTransformSettingsXYBaselineCorrectionMethod.ProportionalN1LowestAndN2HighestMethod:
                    isValid = settings.N1Specified && settings.N2Specified;
                    break;
            }
            return isValid;
        }

        /// <summary>
        /// The caller passes its IsUsed points as data (the Raw series) and its non-used points as
        /// dataNotUsed (the Ignored series). The position index serves as the series number.
        /// </summary>
        private void AddDataToAnalysisControl(List<DataPoint> data, List<DataPoint> calcPoints, List<DataPoint> dataNotUsed, string position, int zSeriesNum)
        {
            AddSeriesForPosition(data, position, PointType.Raw, zSeriesNum);
            // Each annotation is anchored to the first point of its series; an empty series passes
            // the default value, null.
            AddAnnotation(data.FirstOrDefault(), position, "Input", PointType.Raw);
            AddSeriesForPosition(dataNotUsed, position, PointType.Ignored, zSeriesNum);
            AddAnnotation(dataNotUsed.FirstOrDefault(), position, UnusedSeriesAnotationName, PointType.Ignored);
            AddSeriesForPosition(calcPoints, position, PointType.Calculated, zSeriesNum);
            AddAnnotation(calcPoints.FirstOrDefault(), position, "Calculated", PointType.Calculated);
            // Adds two movable X axes for the position, one at XMin and one at XMax, which differ
            // only in the final flag.
            AddXMovableAxis(position, XMin, zSeriesNum, true);
            AddXMovableAxis(position, XMax, zSeriesNum, false);
        }

        /// <summary>
        /// Builds the control for this transform with the "Baseline Correction" title, labelled by
        /// position.
        /// </summary>
        public override AnalysisControl CreateAnalysisControl(string id)
        {
            return GetAnalysisControl(id, "Baseline Correction", "Position", true);
        }

        #endregion
    }
}
