/*
 * Finds the steepest stretch of an XY curve by fitting a straight line to every run of
 * NumRegressionPoints consecutive used points and picking the window with the largest or the
 * smallest slope. It then reports either that slope or a coordinate taken from the window's fitted
 * line. CalculatePosition and the settings listing read SlopeIs, ResultIs and NumRegressionPoints,
 * which are set only by ValidateTransformSettings. CalculatePosition builds and fits the windows
 * and chooses one. It hands that window to GetResult for the number and the description, and then
 * draws the points and the chosen line on the chart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Transforms;
using NormeRex.CurveFits;
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Fits;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace NormeRex.Analysis.Core.Transforms.XYInputTransforms
{
    internal sealed class XYReductionMaximumSlope : XYReductionBase<TransformSettingsXYReductionMaximumSlope>
    {
        /// <summary>
        /// This is the configured direction and may be Auto. CalculatePosition resolves Auto in a
        /// local variable and leaves this property unchanged, so GetSlopeTypeName returns an empty
        /// string for Auto and the description names no direction.
        /// </summary>
        private TransformSettingsXYReductionMaximumSlopeMaxIs SlopeIs { get; set; }
        private TransformSettingsXYReductionMaximumSlopeResultIs ResultIs { get; set; }
        /// <summary>
        /// Window size, which is at least 2 after validation.
        /// </summary>
        private int NumRegressionPoints { get; set; }
        /// <summary>
        /// Read straight from the settings on each use, unlike the cached properties above.
        /// </summary>
        private String XExpression => TransformSettings.XForExtrapolation;

        public XYReductionMaximumSlope(Transform transform, ITransformContext transformContext) : base(transform, transformContext)
        {
        }

        /// <summary>
        /// Yields numItems consecutive elements starting at startIndex. The caller keeps startIndex
        /// + numItems - 1 within the array.
        /// </summary>
        private IEnumerable<XYDataPoint> GetNextItems(XYDataPoint[] xyDataPoints, Int32 startIndex, Int32 numItems)
        {
            for (var i = 0; i < numItems; i++)
            {
                yield return xyDataPoints[startIndex + i];
            }
        }

        protected override Double? CalculatePosition(DataPoints dataPoints, String position)
        {
            // With 5 used points and 3 regression points this gives 3 windows (indices 0-2, 1-3
            // and 2-4). With fewer points than the window size it gives none, and the method
            // returns null below.
            var sequentialAdjacentDataSets = GetSequentialAdjacentDataSets(dataPoints.UsedPoints, NumRegressionPoints).ToList();

            // Each window is fitted on its own. Item1 of the fit is the slope m and Item2 is the
            // intercept c.
            var slopes = sequentialAdjacentDataSets
                .Select(points => new { data = points, regression = CalculateLinearRegression(points) })
                .Select(slope => new SlopeResult
                                     {
                                         Data = slope.data,
                                         Slope = slope.regression.Item1,
                                         Intercept = slope.regression.Item2
                                     }).ToList();

            if (!slopes.Any())
            {
                CurrentLog.Write("No slopes found", CalculationLogLevel.Trace);
                return null;
            }

            var slopeIs = SlopeIs;

            // Auto chooses the direction from one fit over all used points. A non-negative overall
            // slope, zero included, selects the steepest rise, and a negative one selects the
            // steepest fall.
            if (slopeIs == TransformSettingsXYReductionMaximumSlopeMaxIs.Auto)
            {
                slopeIs = CalculateLinearRegression(dataPoints.UsedPoints).Item1 >= 0 ? TransformSettingsXYReductionMaximumSlopeMaxIs.FastestIncrease : TransformSettingsXYReductionMaximumSlopeMaxIs.FastestDecrease;
            }

            // LINQ ordering is stable, so when windows tie on slope the earliest window wins.
            var maxSlope = slopeIs == TransformSettingsXYReductionMaximumSlopeMaxIs.FastestIncrease ? slopes.OrderByDescending(x => x.Slope).First() : slopes.OrderBy(x => x.Slope).First();

            // The first used point is the reference for the relative result types.
            var result = GetResult(maxSlope, dataPoints.UsedPoints.First(), position);

            var slopesComparedCount = sequentialAdjacentDataSets.Count;

            CurrentLog.Write(String.Format("{0} slopes compared. Maximum slope is {1}", slopesComparedCount, result), CalculationLogLevel.Trace);

            // The chart plots UsedPointsWithFlagged as normal points and overlays the chosen
            // window's fitted line.
            AddSeriesForPosition(dataPoints.UsedPointsWithFlagged, dataPoints.UnusedPoints, maxSlope, position, GetPositionById(position));

            return result;
        }

        /// <summary>
        /// Produces the sliding windows as separate lists in the input's order. The array copy
        /// gives GetNextItems indexed access.
        /// </summary>
        private IEnumerable<List<XYDataPoint>> GetSequentialAdjacentDataSets(IReadOnlyList<XYDataPoint> dataPoints, Int32 numRegressionPoints)
        {
            var dataPointsArray = dataPoints.ToArray();

            var numXDataPoints = dataPointsArray.Length;

            // The window count is count - size + 1, so 10 points with size 4 give 7. Zero or a
            // negative count runs no iteration.
            var numLinearRegressions = numXDataPoints - numRegressionPoints + 1;
            for (var i = 0; i < numLinearRegressions; i++)
            {
                var list =
                    GetNextItems(dataPointsArray, i, numRegressionPoints).ToList();
                yield return list;
            }

        }

        /// <summary>
        /// Fits y = m*x + c through the points and returns (m, c), or null when the fit reports
        /// failure.
        /// </summary>
        private Tuple<double, double> CalculateLinearRegression(IReadOnlyList<XYDataPoint> dataPoints)
        {
            var curveFitData =
                new CurveFitData(
                     dataPoints.Select(point => new CurveFitData.CurveFitDataPoint(point.X, point.Y)));
            var fitResult = new LinearRegression(curveFitData).Fit();

            if (!fitResult.Success)
            {
                return null;
            }

            var m = fitResult.Fit.FitParameters.ByParameter("m").Value;
            var c = fitResult.Fit.FitParameters.ByParameter("c").Value;
            return new Tuple<double, double>(m, c);
        }

        private Double? GetResult(SlopeResult maxSlope, XYDataPoint firstXyDataPoint, String position)
        {
            // The centre X is the midpoint of the window's first and last X, and the centre Y is
            // the fitted line at that X. A window spanning X 2 to 4 with m = 2 and c = 1 gives (3,
            // 7).
            var xCentre = (maxSlope.Data[0].X + maxSlope.Data.Last().X) / 2.0;
            var yCentre = xCentre * maxSlope.Slope + maxSlope.Intercept;
            // The lower-cased direction text, with a leading space, is added to the description
            // only when the configured direction is not Auto.
            var slopeTypeName = GetSlopeTypeName().ToLower();
            var slopeTypeNameInDescription = String.IsNullOrEmpty(slopeTypeName) ? String.Empty : " " + slopeTypeName;

            double result;

            switch (ResultIs)
            {
                case TransformSettingsXYReductionMaximumSlopeResultIs.Slope:
                    result = maxSlope.Slope;
                    CurrentLog.Write(String.Format("Maximum slope is {0}", FormatValueAsOutputMatrix(result, String.Empty)), CalculationLogLevel.Trace);
                    AddDescription(position, "Maximum Slope" + slopeTypeNameInDescription + " occurs at (" + FormatValueAsDefault(xCentre, XAxisUnits) + ", " + FormatValueAsDefault(yCentre, YAxisUnits) + "), result is [[" + FormatValueAsOutputMatrix(result, String.Empty) + "]]");
                    return result;
                case TransformSettingsXYReductionMaximumSlopeResultIs.XCenterAbsolute:
                    result = xCentre;
                    CurrentLog.Write(String.Format("X at the centre of the determined maximum slope is {0}", result), CalculationLogLevel.Trace);
                    AddDescription(position, "Maximum Slope" + slopeTypeNameInDescription + " occurs at (" + FormatValueAsDefault(xCentre, XAxisUnits) + ", " + FormatValueAsDefault(yCentre, YAxisUnits) + "), result is [[" + FormatValueAsOutputMatrix(result, String.Empty) + "]]");
                    return result;
                case TransformSettingsXYReductionMaximumSlopeResultIs.YCenterAbsolute:
                    result = yCentre;
                    CurrentLog.Write(String.Format("Y at the centre of the determined maximum slope is {0}", result), CalculationLogLevel.Trace);
                    AddDescription(position, "Maximum Slope" + slopeTypeNameInDescription + " occurs at (" + FormatValueAsDefault(xCentre, XAxisUnits) + ", " + FormatValueAsDefault(yCentre, YAxisUnits) + "), result is [[" + FormatValueAsOutputMatrix(result, String.Empty) + "]]");
                    return result;
                // The relative results subtract the first used point. With centre (3, 7) and first
                // point (0, 1), XCenterRelative is 3 and YCenterRelative is 6.
                case TransformSettingsXYReductionMaximumSlopeResultIs.XCenterRelative:
                    result = xCentre - firstXyDataPoint.X;
                    CurrentLog.Write(String.Format("X at the centre of the determined maximum slope relative to the first not-flagged data point >= XMin is {0}", result), CalculationLogLevel.Trace);
                    AddDescription(position, "Maximum Slope" + slopeTypeNameInDescription + " occurs at (" + FormatValueAsDefault(xCentre, XAxisUnits) + ", " + FormatValueAsDefault(yCentre, YAxisUnits) + "), result is [[" + FormatValueAsOutputMatrix(result, String.Empty) + "]]");
                    return result;
                case TransformSettingsXYReductionMaximumSlopeResultIs.YCenterRelative:
                    result = (xCentre * maxSlope.Slope + maxSlope.Intercept) - firstXyDataPoint.Y;
                    CurrentLog.Write(String.Format("Y at the centre of the determined maximum slope relative to the first not-flagged data point >= XMin is {0}", result), CalculationLogLevel.Trace);
                    AddDescription(position, "Maximum Slope" + slopeTypeNameInDescription + " occurs at (" + FormatValueAsDefault(xCentre, XAxisUnits) + ", " + FormatValueAsDefault(yCentre, YAxisUnits) + "), result is [[" + FormatValueAsOutputMatrix(result, String.Empty) + "]]");
                    return result;
                // ExtrapolateY evaluates the fitted line at an X taken from the settings
                // expression. An expression that fails to evaluate makes the whole result null.
                case TransformSettingsXYReductionMaximumSlopeResultIs.ExtrapolateY:
                    var extrapolateX = EvaluateExtrapolationX(maxSlope);
                    if (!extrapolateX.HasValue)
                        return null;

                    result = (extrapolateX.Value * maxSlope.Slope + maxSlope.Intercept);
                    CurrentLog.Write(String.Format("Value calculated from the determined maximum slope using the X value is {0}", result), CalculationLogLevel.Trace);
                    AddDescription(position, "Maximum Slope" + slopeTypeNameInDescription + " occurs at (" + FormatValueAsDefault(xCentre, XAxisUnits) + ", " + FormatValueAsDefault(yCentre, YAxisUnits) + "), result is [[" + FormatValueAsOutputMatrix(result, String.Empty) + "]]");
                    return result;
                // Any ResultIs value without a case here raises ArgumentException instead of
                // returning a value.
                default:
                    throw new ArgumentException(String.Format("{0} is not supported.", ResultIs));
            }
        }

        /// <summary>
        /// With no expression set, falls back to the window's centre X and logs a warning.
        /// Otherwise it returns the evaluator's value, or null when the evaluator returns an error
        /// string.
        /// </summary>
        private Double? EvaluateExtrapolationX(SlopeResult slope)
        {
            if (String.IsNullOrEmpty(XExpression))
            {
                var x = CalculateCentreOfSlope(slope);
                LogExtrapolationExpressionNotSpecified(x);
                return x;
            }
            
            double x2;
            var error = GetEvaluator().Evaluate(XExpression, out x2);
            if (!String.IsNullOrEmpty(error))
            {
                LogExtrapolationExpressionInvalid(error);
                return null;
            }

            CurrentLog.Write(String.Format("X for extrapolation value is {0} = {1}", XExpression, x2), CalculationLogLevel.Trace);
            return x2;
        }

        /// <summary>
        /// Same midpoint as xCentre in GetResult.
        /// </summary>
        private Double CalculateCentreOfSlope(SlopeResult slope)
        {
            return (slope.Data.Last().X + slope.Data.First().X) * 0.5;
        }

        private void LogExtrapolationExpressionNotSpecified(Double x)
        {
            CurrentLog.Write(String.Format("XForExtrapolation setting is not specified. Used value is X at the centre of the determined maximum slope: {0}", x), CalculationLogLevel.Warning);
        }

        private void LogExtrapolationExpressionInvalid(String errorMessage)
        {
            CurrentLog.Write(String.Format("Unable to evaluate XForExtrapolation expression '{0}': {1}. The output position is flagged.", XExpression, errorMessage), CalculationLogLevel.Warning);
        }

        /// <summary>
        /// Caches the three settings with their defaults applied and never rejects them, so
        /// errorMessage is null on return.
        /// </summary>
        protected override Boolean ValidateTransformSettings(out String errorMessage)
        {
            errorMessage = null;

            SlopeIs = GetSlopeMaxIs();
            ResultIs = GetResultType();
            NumRegressionPoints = GetNumRegressionPoints();
            
            return true;
        }

        private TransformSettingsXYReductionMaximumSlopeMaxIs GetSlopeMaxIs()
        {
            // An unspecified MaxIs means Auto.
            return !TransformSettings.MaxIsSpecified ? TransformSettingsXYReductionMaximumSlopeMaxIs.Auto : TransformSettings.MaxIs;
        }

        private TransformSettingsXYReductionMaximumSlopeResultIs GetResultType()
        {
            // An unspecified ResultIs defaults to returning the slope itself.
            return !TransformSettings.ResultIsSpecified ? TransformSettingsXYReductionMaximumSlopeResultIs.Slope : TransformSettings.ResultIs;
        }

        private Int32 GetNumRegressionPoints()
        {
            // A line needs two points, so unspecified or smaller values become 2. A value of 0 or
            // 1 gives 2, and 6 stays 6.
            return !TransformSettings.NumRegressionPointsSpecified || TransformSettings.NumRegressionPoints < 2 ? 2 : TransformSettings.NumRegressionPoints;
        }

        /// <summary>
        /// Empty for Auto, which callers use to leave the direction out of the description or to
        /// print Auto.
        /// </summary>
        private String GetSlopeTypeName()
        {
            switch (SlopeIs)
            {
                case TransformSettingsXYReductionMaximumSlopeMaxIs.FastestIncrease:
                    return "Fastest increase";
                case TransformSettingsXYReductionMaximumSlopeMaxIs.FastestDecrease:
                    return "Fastest decrease";
            }

            return String.Empty;
        }

        /// <summary>
        /// Display names for the settings list. Slope and any other value without a case fall back
        /// to the enum's own name.
        /// </summary>
        private String GetResultTypeName()
        {
            switch (ResultIs)
            {
                case TransformSettingsXYReductionMaximumSlopeResultIs.XCenterAbsolute:
                    return "X At Centre Absolute";
                case TransformSettingsXYReductionMaximumSlopeResultIs.YCenterAbsolute:
                    return "Y At Centre Absolute";
                case TransformSettingsXYReductionMaximumSlopeResultIs.XCenterRelative:
                    return "X At Centre Relative";
                case TransformSettingsXYReductionMaximumSlopeResultIs.YCenterRelative:
                    return "Y At Centre Relative";
                case TransformSettingsXYReductionMaximumSlopeResultIs.ExtrapolateY:
                    return "Extrapolated Y";
                default:
                    return ResultIs.ToString();
            }
        }

        protected override IEnumerable<String> EnumerateTransformSettings()
        {
            foreach (var setting in base.EnumerateTransformSettings())
                yield return setting;

            var slopeTypeName = GetSlopeTypeName();

            yield return String.Format("Max is: {0}", String.IsNullOrEmpty(slopeTypeName) ? "Auto" : slopeTypeName);
            yield return String.Format("Num Regression Points: {0}", NumRegressionPoints);
            yield return String.Format("Result is: {0}", GetResultTypeName());

            // The extrapolation expression is listed only when ExtrapolateY uses it.
            if (ResultIs != TransformSettingsXYReductionMaximumSlopeResultIs.ExtrapolateY)
                yield break;

            yield return String.Format("X For Extrapolation: {0}", FormatSettingStringValue(TransformSettings.XForExtrapolation));
        }

        /// <summary>
        /// Draws the points, then the chosen window's line with a slope annotation at the line's
        /// first endpoint, then the XMin/XMax markers. The true/false flag tells the two markers
        /// apart.
        /// </summary>
        private void AddSeriesForPosition(IReadOnlyList<XYDataPoint> usedpoints, IReadOnlyList<XYDataPoint> unusedDataPoints, SlopeResult maxSlope, String position, Int32 zSeriesNum)
        {
            AddSeriesForPosition(usedpoints, position, PointType.Normal, zSeriesNum, InputMatrix.ZIndex);
            AddSeriesForPosition(unusedDataPoints, position, PointType.Flagged, zSeriesNum, InputMatrix.ZIndex);

            var slopeLine = GetSlopeLine(usedpoints, maxSlope);

            AddLine(slopeLine, position, PointType.Custom1, zSeriesNum);
            AddAnnotation(slopeLine.FirstOrDefault(), position, String.Format("Maximum slope ({0})", maxSlope.Slope),PointType.Custom1);
            AddXMovableAxis(position, XMin, zSeriesNum, true);
            AddXMovableAxis(position, XMax, zSeriesNum, false);
        }

        private IReadOnlyList<XYDataPoint> GetSlopeLine(IReadOnlyList<XYDataPoint> usedPoints, SlopeResult maxSlope)
        {
            const Double _epsilon = 1e-8;
            // For a non-flat slope, the line runs between the lowest and highest Y of the points,
            // solving x = (y - c) / m. With m = 2, c = 1 and Y from 3 to 9, the ends are (1, 3)
            // and (4, 9).
            if (Math.Abs(maxSlope.Slope) > _epsilon)
            {
                var sorted1 = usedPoints.OrderBy(x => x.Y).ToList();
                var minMaxPointsSorted1 = new[] { sorted1.First(), sorted1.Last() };

                return minMaxPointsSorted1.Select(p => new XYDataPoint(p.Index, (p.Y - maxSlope.Intercept) / maxSlope.Slope, p.Y, true, false)).ToList();
            }

            // A slope within 1e-8 of zero would make the division above blow up, so the line is
            // drawn horizontally at the intercept from the lowest to the highest X.
            var sorted = usedPoints.OrderBy(x => x.X).ToList();
            var minMaxPointsSorted = new[] { sorted.First(), sorted.Last() };

            return minMaxPointsSorted.Select(p => new XYDataPoint(p.Index, p.X, maxSlope.Intercept, true, false)).ToList();
        }

        public override AnalysisControl CreateAnalysisControl(String id)
        {
            return GetAnalysisControl(id, "Maximum Slope", "Position", true);
        }

        /// <summary>
        /// Holds one window's points and the slope and intercept fitted to them.
        /// </summary>
        private class SlopeResult
        {
            public List<XYDataPoint> Data { get; set; }
            public Double Slope { get; set; }
            public Double Intercept { get; set; }
        }
    }
}
