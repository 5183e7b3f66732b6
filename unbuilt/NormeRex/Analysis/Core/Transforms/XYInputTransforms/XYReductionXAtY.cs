/*
 * Finds the X at which an XY series reaches a Y cursor level and returns it, either as an absolute
 * X or relative to a starting X. CalculatePosition evaluates the cursor formula through
 * CalculateCursor and scans the used points for an exact hit or a pair of neighbours that straddle
 * the level. It interpolates linearly between that pair and converts the X through
 * CalculateResult. Every exit path also sends data series, movable axes and a description to the
 * analysis control. CursorType and ResultIs are assigned only in ValidateTransformSettings, and
 * the calculation and settings-listing helpers read them from there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Transforms;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace NormeRex.Analysis.Core.Transforms.XYInputTransforms {
    internal sealed class XYReductionXAtY : XYReductionBase<TransformSettingsXYReductionXAtY> {
        /// <summary>
        /// Chooses whether the evaluated cursor is used as-is or offset by a starting Y.
        /// </summary>
        private TransformSettingsXYReductionXAtYCursorType CursorType { get; set; }

        /// <summary>
        /// Chooses whether the found X is returned as-is or minus a starting X.
        /// </summary>
        private TransformSettingsXYReductionXAtYResultIs ResultIs { get; set; }
        
        public XYReductionXAtY(Transform transform, ITransformContext transformContext) : base(transform, transformContext) { }

        /// <summary>
        /// Returns null when the cursor formula fails or the used points never reach the cursor.
        /// Otherwise it returns the X where they do, after the ResultIs offset.
        /// </summary>
        protected override double? CalculatePosition(DataPoints dataPoints, string position) {
            double? cursor = CalculateCursor(dataPoints.UsedPoints, dataPoints.AllDataPoints.First());
            int zSeriesNum = GetPositionById(position);
            
            // The data series are still drawn, so the plot shows even when there is no result.
            if (!cursor.HasValue) {
                AddDataToAnalysisControl(dataPoints.AllDataPoints, dataPoints.UsedPointsWithFlagged, dataPoints.UnusedPoints, null, position, zSeriesNum);
                AddDescription(position, "Unable to evaluate Cursor([[" + TransformSettings.Cursor + "]]) expression for " + position + " position.");
                return null;
            }
            int firstAbove = -1;
            
            // The scan does not stop at the first straddling pair. A point lying exactly on the
            // cursor returns at once, even if an earlier pair already straddled it, so an exact
            // hit anywhere wins over interpolation.
            for (int i = 0; i < dataPoints.UsedPoints.Count; i++) {
                XYDataPoint dataPoint = dataPoints.UsedPoints[i];
                if (dataPoint.Y == cursor.Value) {
                    CurrentLog.Write($"The data point ({dataPoint.X}, {dataPoint.Y}) falls exactly on the Y cursor position({cursor.Value})", CalculationLogLevel.Info);
                    double posRes = CalculateResult(dataPoints.UsedPoints, dataPoints.AllDataPoints.First(), dataPoint.X);
                    AddDataToAnalysisControl(dataPoints.AllDataPoints, dataPoints.UsedPointsWithFlagged, dataPoints.UnusedPoints, dataPoint, position, zSeriesNum);
                    AddDescriptionToAnalysisControl(position, cursor.Value, posRes);
                    return posRes;
                } 
                // The bound stops at the penultimate point so i + 1 stays in range. Once
                // firstAbove is set, later pairs are ignored, so only the first rising or falling
                // crossing is kept. A neighbour equal to the cursor does not count as straddling,
                // because that case is handled as an exact hit.
                if (firstAbove == -1 && i < dataPoints.UsedPoints.Count - 1) {
                    if (dataPoint.Y < cursor.Value && dataPoints.UsedPoints[i + 1].Y > cursor.Value || dataPoint.Y > cursor.Value && dataPoints.UsedPoints[i + 1].Y < cursor.Value) {
                        firstAbove = i;
                    }
                }
            }
            // calculate interpolated dot
            if (firstAbove == -1 || firstAbove == dataPoints.UsedPoints.Count -1) {
                // This path runs when no pair of consecutive used points lies strictly on both
                // sides of the cursor, for example when every Y is below it.
                CurrentLog.Write($"The cursor Y {cursor.Value} is out of the range of the data points.", CalculationLogLevel.Error);
                AddDataToAnalysisControl(dataPoints.AllDataPoints, dataPoints.UsedPointsWithFlagged, dataPoints.UnusedPoints, null, position, zSeriesNum);
                AddDescriptionToAnalysisControl(position, cursor.Value, null);
                return null;
            }

            var firstPoint = dataPoints.UsedPoints[firstAbove];
            var secondPoint = dataPoints.UsedPoints[firstAbove + 1];

            // The line through the two straddling points, y = a*x + b, is solved for x at the
            // cursor. Example: (1,2) and (3,6) with cursor 4 give a = 2, b = 0 and x = 2.
            var a = (secondPoint.Y - firstPoint.Y) / (secondPoint.X - firstPoint.X);
            var b = firstPoint.Y - a * firstPoint.X;
            // Equal X values mean a vertical segment, so that shared X is taken directly instead
            // of dividing by a.
            var x = secondPoint.X == firstPoint.X ? firstPoint.X : (cursor.Value - b) / a;

            double result = CalculateResult(dataPoints.UsedPoints, dataPoints.AllDataPoints.First(), x);

            // The marker point is built from the returned result, after any relative offset, and
            // the cursor Y.
            AddDataToAnalysisControl(dataPoints.AllDataPoints, dataPoints.UsedPointsWithFlagged, dataPoints.UnusedPoints,
                new XYDataPoint(0, result, cursor.Value, true, false), position, zSeriesNum);
            AddDescriptionToAnalysisControl(position, cursor.Value, result);
            
            CurrentLog.Write($"The cursor Y {cursor.Value} falls between the data points ({firstPoint.X}, {firstPoint.Y}) and " +
                            $"({secondPoint.X}, {secondPoint.Y}), the interpolated X = {result}", CalculationLogLevel.Info);
            return result;
        }
        
        /// <summary>
        /// Evaluates the cursor formula in the current culture. A non-empty evaluator message is
        /// logged and gives null. Relative modes add the Y of the first of all points or of the
        /// first used point. Example: formula 0.5 with a starting Y of 10 gives a cursor of 10.5.
        /// </summary>
        private double? CalculateCursor(IReadOnlyList<XYDataPoint> dataPoints, XYDataPoint firstMeasuredPoint) {
            var cursorFormula = TransformSettings.Cursor;
            
            string exceptionMessage = GetEvaluator().TryEvaluateInCurrentCulture(cursorFormula, out double cursor);
            
            if (!string.IsNullOrEmpty(exceptionMessage)) {
                CurrentLog.Write("Unable to evaluate Cursor expression " + cursorFormula + ". " + exceptionMessage, CalculationLogLevel.Error);
                return null;
            }

            switch (CursorType) {
                case TransformSettingsXYReductionXAtYCursorType.RelativeFromFirstMeasured:
                    CurrentLog.Write($"Cursor = {cursor}, Offset = {firstMeasuredPoint.Y}, Y = {cursor + firstMeasuredPoint.Y}",CalculationLogLevel.Info);
                    return cursor + firstMeasuredPoint.Y;
                case TransformSettingsXYReductionXAtYCursorType.RelativeFromFirstInRange:
                    CurrentLog.Write($"Cursor = {cursor}, Offset = {dataPoints.First().Y}, Y = {cursor + dataPoints.First().Y}", CalculationLogLevel.Info);
                    return cursor + dataPoints.First().Y;
                default:
                    return cursor;
            }
        }

        /// <summary>
        /// Works like CalculateCursor on the X axis, but relative modes subtract the starting X.
        /// Example: an absolute X of 2.5 with a first point at X = 1 gives 1.5.
        /// </summary>
        private double CalculateResult(IReadOnlyList<XYDataPoint> dataPoints, XYDataPoint firstMeasuredPoint, double absoluteX) {
            switch (ResultIs) {
                case TransformSettingsXYReductionXAtYResultIs.RelativeFromFirstMeasured:
                    CurrentLog.Write($"Result = {absoluteX}, Offset = {firstMeasuredPoint.X}, X = {absoluteX - firstMeasuredPoint.X}", CalculationLogLevel.Info);
                    return absoluteX - firstMeasuredPoint.X;
                case TransformSettingsXYReductionXAtYResultIs.RelativeFromFirstInRange:
                    CurrentLog.Write($"Result = {absoluteX}, Offset = {dataPoints.First().X}, X = {absoluteX - dataPoints.First().X}", CalculationLogLevel.Info);
                    return absoluteX - dataPoints.First().X;
                default:
                    return absoluteX;
            }
        }


        /// <summary>
        /// A null or empty cursor formula fails validation before the modes are read. Each mode
        /// falls back to Absolute when the settings mark it as unspecified.
        /// </summary>
        protected override bool ValidateTransformSettings(out string errorMessage) {
            errorMessage = null;
            if (string.IsNullOrEmpty(TransformSettings.Cursor)) {
                errorMessage = "Cursor settings required";
                return false;
            }

            CursorType = GetCursorType();
            ResultIs = GetResultIs();

            return true;
        }

        private TransformSettingsXYReductionXAtYCursorType GetCursorType() {
            return TransformSettings.CursorTypeSpecified ? TransformSettings.CursorType : TransformSettingsXYReductionXAtYCursorType.Absolute;
        }

        private TransformSettingsXYReductionXAtYResultIs GetResultIs() {
            return TransformSettings.ResultIsSpecified ? TransformSettings.ResultIs : TransformSettingsXYReductionXAtYResultIs.Absolute;
        }

        /// <summary>
        /// With a result, the cursor is formatted in Y units and the result as an output-matrix
        /// value in X units. Without one, only the cursor level is reported.
        /// </summary>
        private void AddDescriptionToAnalysisControl(string position, double cursor, double? result) {
            string description;
            if (result.HasValue) {
                description = "Plot crosses y = " +
                              FormatValueAsDefault(cursor, YAxisUnits) + " at " +
                              FormatValueAsOutputMatrix(result.Value, XAxisUnits, null);
            } else {
                description = "Plot does not cross y = " + FormatValueAsDefault(cursor, YAxisUnits);
            }

            AddDescription(position, description);
        }

        /// <summary>
        /// Draws used points, including flagged ones, as data and unused points as flagged data. It
        /// adds the cursor guide lines only when a result point exists, then places movable axes at
        /// XMin and XMax.
        /// </summary>
        private void AddDataToAnalysisControl(IReadOnlyList<XYDataPoint> allDataPoints, IReadOnlyList<XYDataPoint> usedPoints, IReadOnlyList<XYDataPoint> unusedPoints, 
                                                XYDataPoint resPoint, string position, int zSeriesNum) {

            AddSeriesForPosition(usedPoints, position, PointType.Data, zSeriesNum, InputMatrix.ZIndex);
            AddSeriesForPosition(unusedPoints, position, PointType.FlaggedData, zSeriesNum, InputMatrix.ZIndex);
            if (resPoint != null) {
                AddTwoLineFromPoint(allDataPoints, resPoint, position, "Cursor for " + position);
            }

            AddXMovableAxis(position, XMin, zSeriesNum, true);
            AddXMovableAxis(position, XMax, zSeriesNum, false);
            
        }

        public override NormeRex.Data.Xml.AnalysisControl CreateAnalysisControl(string id) {
            return GetAnalysisControl(id, "X at Y", "Position", true);
        }

        /// <summary>
        /// Yields the base settings first, then the cursor formula and both mode names.
        /// </summary>
        protected override IEnumerable<string> EnumerateTransformSettings() {
            IEnumerator<string> enumerator = base.EnumerateTransformSettings().GetEnumerator();
            while (enumerator.MoveNext()) {
                yield return enumerator.Current;
            }

            yield return "Cursor: " + FormatSettingStringValue(TransformSettings.Cursor);
            yield return "Cursor Type: " + GetCursorTypeName();
            yield return "Result is: " + GetResultIsName();
        }

        /// <summary>
        /// The two relative modes get spaced display names, and any other value prints its enum
        /// name.
        /// </summary>
        private string GetCursorTypeName() {
            switch (CursorType) {
                case TransformSettingsXYReductionXAtYCursorType.RelativeFromFirstMeasured:
                    return "Relative From First Measured";
                case TransformSettingsXYReductionXAtYCursorType.RelativeFromFirstInRange:
                    return "Relative From First In Range";
                default:
                    return CursorType.ToString();
            }
        }

        /// <summary>
        /// Uses the same naming scheme as GetCursorTypeName, applied to ResultIs.
        /// </summary>
        private string GetResultIsName() {
            switch (ResultIs) {
                case TransformSettingsXYReductionXAtYResultIs.RelativeFromFirstMeasured:
                    return "Relative From First Measured";
                case TransformSettingsXYReductionXAtYResultIs.RelativeFromFirstInRange:
                    return "Relative From First In Range";
                default:
                    return ResultIs.ToString();
            }
        }
    }
}
