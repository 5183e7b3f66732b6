/*
 * Applies a per-position baseline correction to XY data. For each position it keeps the used,
 * unflagged points, derives a background from them by the configured method, and writes corrected
 * Y values into the output matrix. Two methods subtract a single background: either the mean Y of
 * points whose Index lies between two bounds, or the mean of the N lowest Y values. The third
 * method rescales each Y to a 0–100 percentage between the mean of the N1 lowest and the mean of
 * the N2 highest values. If no background can be derived, the output position is flagged and
 * nothing is written. When corrected points exist, the input, unused and corrected series are
 * added to the analysis control, together with two movable X axes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Transforms;
using NormeRex.CurveFits;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.LayoutRendering;

namespace NormeRex.Analysis.Core.Transforms.XYInputTransforms
{
    /// <summary>
    /// The generic argument selects the settings type read through TransformSettings, which carries
    /// the method and its N, N1, N2, XIndex1 and XIndex2 values with their Specified flags.
    /// </summary>
    internal sealed class XYBaselineCorrection : XYInputRangedPerPositionBase<TransformSettingsXYBaselineCorrection>
    {
        public XYBaselineCorrection(Data.Xml.Transform transform, ITransformContext transformContext)
            : base(transform, transformContext)
        {
        }

        protected override void CalculatePosition(IMatrix<double> output, int zPositionIndex, IReadOnlyList<XYDataPoint> dataPointsAll)
        {
            // Background and corrected values come only from points that are both used and not
            // flagged; unused points are gathered separately later, only for charting.
            var data = dataPointsAll.Where(point => point.IsUsed && !point.IsFlagged).ToArray();
            var position = LayoutDetails.GetPositionId(zPositionIndex);

            List<XYDataPoint> calcPoints = null;
            switch (TransformSettings.Method)
            {
                case TransformSettingsXYBaselineCorrectionMethod.AverageBetweenX1AndX2:
                case TransformSettingsXYBaselineCorrectionMethod.AverageOfNLowest:
                    // Both averaging methods share one subtraction path. A false result means the
                    // output position has already been flagged, so charting is skipped too.
                    if (!RemoveBackgroundValue(data, position, output, zPositionIndex, out calcPoints))
                        return;
                    break;
                case TransformSettingsXYBaselineCorrectionMethod.ProportionalN1LowestAndN2Highest:
                    if (!RemoveProportionalBackgroundValue(data, position, output, zPositionIndex, out calcPoints))
                        return;
                    break;
                // With any other method calcPoints stays null, so no output point is updated and
                // nothing is charted for the position.
                default:
                    break;
            }

            // The null-conditional comparison is false both for a null list and for an empty one.
            if (calcPoints?.Count > 0)
            {
                var dataNotUsed = dataPointsAll.Where(point => !point.IsUsed).ToArray();
                // The chart's input series includes used points that are flagged, unlike the
                // filtered data the background was computed from.
                AddDataToAnalysisControl(
                    data: dataPointsAll.Where(point => point.IsUsed).ToArray(),
                    calcPoints: calcPoints,
                    dataNotUsed: dataNotUsed,
                    position: position,
                    zSeriesNum: zPositionIndex);
            }
        }

        /// <summary>
        /// Maps each point to its percentage position between two averaged backgrounds and clamps
        /// the result to 0–100. Example: with lower 10 and highest 110, Y 60 gives (60-10)/100*100
        /// = 50; Y 120 gives 110, clamped to 100; Y 5 gives -5, clamped to 0.
        /// </summary>
        private bool RemoveProportionalBackgroundValue(IReadOnlyList<XYDataPoint> data, string position, IMatrix<double> outMatrix, int posIndex,
            out List<XYDataPoint> calcPoints)
        {
            calcPoints = new List<XYDataPoint>();
            double backgroundLower, backgroundHighest;

            if (!ProportionalN1LowestAndN2Highest(data, position, out backgroundLower, out backgroundHighest))
            {
                CurrentLog.Write("Output matrix position point is flagged", CalculationLogLevel.Error);
                outMatrix[posIndex].IsFlagged = true;
                return false;
            }

            CurrentLog.Write($"Lower background value = {backgroundLower}, Highest = {backgroundHighest}", CalculationLogLevel.Verbose);

            // The mean of the N1 lowest values cannot exceed the mean of the N2 highest, and equal
            // means are rejected before this point, so range is positive here.
            var range = backgroundHighest - backgroundLower;

            foreach (var point in data)
            {
                var calcValue = (point.Y - backgroundLower) / range * 100;
                if (calcValue < 0)
                    calcValue = 0;
                if (calcValue > 100)
                    calcValue = 100;

                calcPoints.Add(new XYDataPoint(point.Index, point.X, calcValue));

                // Point indices are treated as one-based, so the output slot is Index - 1. Output
                // points for filtered-out data are left untouched.
                outMatrix.UpdatePointInKineticPosition(posIndex, point.Index - 1, point.X, calcValue);

                CurrentLog.Write($"Input point {point.Index} value '{point.Y}', calculated {calcValue}", CalculationLogLevel.Verbose);
            }

            return true;
        }

        /// <summary>
        /// Subtracts one background value from every usable point with no clamping, so results can
        /// be negative. Example: with background 3, Y 10 gives 7 and Y 2 gives -1.
        /// </summary>
        private bool RemoveBackgroundValue(IReadOnlyList<XYDataPoint> data, string position, IMatrix<double> outMatrix, int posIndex,
            out List<XYDataPoint> calcPoints)
        {
            calcPoints = new List<XYDataPoint>();
            double backgroundValue;

            if (!TryGetBackgroundValue(data, position, out backgroundValue))
            {
                CurrentLog.Write("Output matrix position point is flagged", CalculationLogLevel.Error);
                outMatrix[posIndex].IsFlagged = true;
                return false;
            }
            
            CurrentLog.Write($"Background value: {backgroundValue}", CalculationLogLevel.Verbose);

            foreach (var point in data)
            {
                var calcValue = point.Y - backgroundValue;
                calcPoints.Add(new XYDataPoint(point.Index, point.X, calcValue));

                outMatrix.UpdatePointInKineticPosition(posIndex, point.Index - 1, point.X, calcValue);

                CurrentLog.Write($"Input point {point.Index} with value '{point.Y}', calculated {point.Y} - {backgroundValue} = {calcValue}", CalculationLogLevel.Verbose);
            }
            return true;
        }

        /// <summary>
        /// Dispatches to one of the two averaging methods; the proportional method and any other
        /// value yield false with NaN.
        /// </summary>
        private bool TryGetBackgroundValue(IReadOnlyList<XYDataPoint> data, string position, out double backgroundValue)
        {
            switch (TransformSettings.Method)
            {
                case TransformSettingsXYBaselineCorrectionMethod.AverageBetweenX1AndX2:
                    return TryGetAverageBetweenX1AndX2(data, position, out backgroundValue);
                case TransformSettingsXYBaselineCorrectionMethod.AverageOfNLowest:
                    return TryGetAverageOfNLowest(data, position, out backgroundValue);
                default:
                    backgroundValue = double.NaN;
                    return false;
            }
        }

        /// <summary>
        /// The bounds are compared with each point's Index, not its X value, and both ends are
        /// inclusive.
        /// </summary>
        private bool TryGetAverageBetweenX1AndX2(IReadOnlyList<XYDataPoint> data, string position, out double backgroundValue)
        {
            backgroundValue = double.NaN;

            if (!TransformSettings.XIndex1Specified || !TransformSettings.XIndex2Specified)
            {
                CurrentLog.Write("Average Between X1 And X2 method requires XIndex1 and XIndex2 values to be specified", CalculationLogLevel.Error);
                return false;
            }

            int index1 = TransformSettings.XIndex1;
            int index2 = TransformSettings.XIndex2;

            // in case that user mixed up their start/end
            if (index1 > index2)
            {
                // Swaps the values without a temporary: starting from 7 and 3, index1 becomes 10,
                // index2 becomes 7, then index1 becomes 3.
                index1 += index2;
                index2 = index1 - index2;
                index1 -= index2;
            }

            var pointsBetween = data.Where(p => p.Index >= index1 && p.Index <= index2).ToList();
            // No usable point in the range means there is no background, and the caller then flags
            // the position.
            if (pointsBetween.Count == 0)
            {
                CurrentLog.Write("There are no points between X1 and X2", CalculationLogLevel.Verbose);
                return false;
            }

            backgroundValue = pointsBetween.Average(p => p.Y);
            AddDescription(position, $"All points corrected by average of {pointsBetween.Count} points({index1} - {index2}) = {backgroundValue}");
            return true;
        }

        private bool TryGetAverageOfNLowest(IReadOnlyList<XYDataPoint> data, string position, out double backgroundValue)
        {
            backgroundValue = double.NaN;

            if (!TransformSettings.NSpecified)
            {
                CurrentLog.Write("Average Of N Lowest method requires N value to be specified", CalculationLogLevel.Error);
                return false;
            }

            var n = TransformSettings.N;
            // N must be positive and must not exceed the number of usable points.
            if (n <= 0 || n > data.Count)
            {
                CurrentLog.Write("N value is bigger than non flagged position data points", CalculationLogLevel.Error);
                return false;
            }

            // Example: Y values 5, 2, 9, 4 with N 2 sort to 2, 4, giving a background of 3.
            backgroundValue = data.OrderBy(p => p.Y).Take(n).Average(p => p.Y);
            AddDescription(position, $"All points corrected by average of {n} lowest points = {backgroundValue}");
            return true;
        }

        private bool ProportionalN1LowestAndN2Highest(IReadOnlyList<XYDataPoint> data, string position, out double backgroundLower, out double backgroundHighest)
        {
            backgroundLower = double.NaN;
            backgroundHighest = double.NaN;

            if (!TransformSettings.N1Specified && !TransformSettings.N2Specified)
            {
                CurrentLog.Write("Proportional N1 Lowest And N2 Highest method requires N1 and N2 value to be specified", CalculationLogLevel.Error);
                return false;
            }

            var n1 = TransformSettings.N1;
            var n2 = TransformSettings.N2;
            // Both values must be positive and must not exceed the number of usable points.
            if (n1 <= 0 || n2 <= 0 || n1 > data.Count || n2 > data.Count)
            {
                CurrentLog.Write("N1 or N2 value is bigger than non flagged position data points", CalculationLogLevel.Error);
                return false;
            }

            // OrderBy is stable, so ties in Y are taken in their original order. The lowest and
            // highest sets may overlap when N1 + N2 exceeds the point count.
            backgroundLower = data.OrderBy(p => p.Y).Take(n1).Average(p => p.Y);
            backgroundHighest = data.OrderByDescending(p => p.Y).Take(n2).Average(p => p.Y);

            // Equal means would make the caller's range zero and its division undefined.
            if (backgroundLower == backgroundHighest)
            {
                CurrentLog.Write("Average of the lowest values is equal to the average of the highest values", CalculationLogLevel.Error);
                return false;
            }

            AddDescription(position, $"All points scaled between average of {n1} lowest points = {backgroundLower} and average of {n2} highest points = {backgroundHighest}");
            return true;
        }

        /// <summary>
        /// Checks only that the values the chosen method needs are marked as specified; the ranges
        /// of N, N1 and N2 are checked per position during calculation. errorMessage is always
        /// null.
        /// </summary>
        protected override bool ValidateTransformSettings(out string errorMessage)
        {
            errorMessage = null;
            switch (TransformSettings.Method)
            {
                case TransformSettingsXYBaselineCorrectionMethod.AverageBetweenX1AndX2:
                    return TransformSettings.XIndex1Specified && TransformSettings.XIndex2Specified;
                case TransformSettingsXYBaselineCorrectionMethod.AverageOfNLowest:
                    return TransformSettings.NSpecified;
                case TransformSettingsXYBaselineCorrectionMethod.ProportionalN1LowestAndN2Highest:
                    return TransformSettings.N1Specified && TransformSettings.N2Specified;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Adds three series for the position, each annotated at its first point, then movable axes
        /// at XMin and XMax. The input and unused series use the input matrix's Z index, and the
        /// corrected series uses the output matrix's.
        /// </summary>
        private void AddDataToAnalysisControl(
            IReadOnlyList<XYDataPoint> data, IReadOnlyList<XYDataPoint> calcPoints, IReadOnlyList<XYDataPoint> dataNotUsed, string position, int zSeriesNum)
        {
            AddSeriesForPosition(data, position, PointType.Original, zSeriesNum, InputMatrix.ZIndex);
            AddAnnotation(data.FirstOrDefault(), position, "Input", PointType.Original);

            AddSeriesForPosition(dataNotUsed, position, PointType.NotUsed, zSeriesNum, InputMatrix.ZIndex);
            AddAnnotation(dataNotUsed.FirstOrDefault(), position, UnusedSeriesAnnotationName, PointType.NotUsed);
            
            AddSeriesForPosition(calcPoints, position, PointType.Calculated, zSeriesNum, OutputMatrix.ZIndex);
            AddAnnotation(calcPoints.FirstOrDefault(), position, "Calculated", PointType.Calculated);

            AddXMovableAxis(position, XMin, zSeriesNum, true);
            AddXMovableAxis(position, XMax, zSeriesNum, false);
        }

        public override AnalysisControl CreateAnalysisControl(string id)
        {
            return GetAnalysisControl(id, "Baseline Correction", "Position", true);
        }
    }
}
