/*
 * Computes, for one layout position, the Y value of an XY data set at a cursor X, either by an
 * exact X match or by linear interpolation between two neighbouring points. CalcData first
 * resolves the cursor through CalculateCursor, which evaluates the Cursor expression and may shift
 * it by a first X value. It then scans the used, non-flagged points in list order. On every path,
 * success or failure, it records the point series, the movable X axes and a text description
 * before returning, so the plot always shows the data even when no value is produced.
 */
using System.Collections.Generic;
using System.Linq;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.Transforms.Base;
using NormeRex.MatrixTransform.Analysis.Helpers;

namespace NormeRex.MatrixTransform.Analysis.Transforms.XYInputTransforms
{
    public class XYReductionYAtX : XYReductionBase
    {
        public XYReductionYAtX(MatrixTransformAnalysisTransformsTransform transform, Layout layoutDetails)
            : base(transform, layoutDetails)
        {
        }

        protected override double? CalcData(List<DataPoint> allDataPoints, string position)
        {
            // Only used, non-flagged points take part in the calculation; the list that keeps
            // flagged points is passed on for plotting only.
            var unusedPoints = allDataPoints.Where(x => !x.IsUsed).ToList();
            var usedPoints = allDataPoints.Where(x => x.IsUsed && !x.IsFlagged).ToList();
            var usedPointsWithFlagged = allDataPoints.Where(x => x.IsUsed).ToList();

            // The offset for the "first" cursor type comes from the non-flagged used points, while
            // the "manual" type uses the first point of the full list.
            var cursor = CalculateCursor(usedPoints, allDataPoints.First(), position);
            var numberOfColumns = LayoutDetails.Width;
            // The position number serves as the z series number for every series and axis added
            // for this position.
            var posNumber = GetPositionById(position, numberOfColumns);
            if (cursor == null)
            {
                AddDataToAnalysisControl(allDataPoints, usedPointsWithFlagged, unusedPoints, null, position, posNumber);
                AddDescription(position, string.Format("Unable to evaluate Cursor([[{0}]]) expression for {1} position.", ReductionSettings.Cursor, position));
                return null;
            }

            // Holds the index of the first consecutive pair whose X values straddle the cursor, in
            // either direction, so descending X data also works. For X values 1, 3, 5 and a cursor
            // of 4, pair 0 fails because 3 < 4, and pair 1 brackets it, giving index 1.
            var closestPointIndex = -1;
            for (var i = 0; i < usedPoints.Count; i++)
            {
                var point = usedPoints[i];
                // An exact match returns at once, even if a bracketing pair was already found
                // earlier in the scan.
                if(point.X == cursor.Value)
                {
                    Logger.WriteCalculationLog(string.Format("The data point ({0}, {1}) falls exactly on the X cursor position({2})", point.X, point.Y, cursor.Value), Logger.AnalysisLoggerLevel.Summary);
                    AddDataToAnalysisControl(allDataPoints, usedPointsWithFlagged, unusedPoints, point, position, posNumber);
                    AddDescriptionToAnalysisControl(position, cursor.Value, usedPoints[i].Y);
                    return usedPoints[i].Y;
                }

                // Only the first bracketing pair is kept, and the bound on i keeps i + 1 inside
                // the list.
                if (closestPointIndex == -1 && i < usedPoints.Count - 1)
                {
                    if (point.X < cursor.Value && usedPoints[i + 1].X > cursor.Value ||
                        point.X > cursor.Value && usedPoints[i + 1].X < cursor.Value)
                    {
                        closestPointIndex = i;
                    }
                }
            }

            // No bracketing pair means the cursor lies outside the span of the points, which
            // includes having fewer than two usable points. The value is null and the description
            // states that the cursor is out of range.
            if (closestPointIndex == -1 || closestPointIndex == usedPoints.Count - 1)
            {
                WriteToErrorAndCalculationLog(string.Format("The cursor X {0} is out of the range of the data points.", cursor.Value), position);
                AddDataToAnalysisControl(allDataPoints, usedPointsWithFlagged, unusedPoints, null, position, posNumber);
                AddDescriptionToAnalysisControl(position, cursor.Value, null);
                return null;
            }

            var closestPoint = usedPoints[closestPointIndex];
            var nextPoint = usedPoints[closestPointIndex + 1];

            // The strict comparisons used to choose the pair guarantee the two X values differ, so
            // this division is never by zero. For (3, 10) and (5, 20) with a cursor of 4, m = 5, b
            // = -5 and the result is 15.
            var m = (nextPoint.Y - closestPoint.Y) / (nextPoint.X - closestPoint.X);
            var b = closestPoint.Y - m * closestPoint.X;
            var result = m * cursor.Value + b;

            // A new point at the cursor X and interpolated Y is passed on so that cursor lines can
            // be drawn through it.
            AddDataToAnalysisControl(allDataPoints, usedPointsWithFlagged, unusedPoints, new DataPoint(0, cursor.Value, result, true, false), position, posNumber);
            AddDescriptionToAnalysisControl(position, cursor.Value, result);
            Logger.WriteCalculationLog(string.Format("The cursor X {0} falls between the data points ({1}, {2}) and ({3}, {4}), the interpolated Y = {5}",
                            cursor.Value, closestPoint.X, closestPoint.Y, nextPoint.X, nextPoint.Y, result), Logger.AnalysisLoggerLevel.Summary);
            return result;
        }


        /// <summary>
        /// A null result selects the out-of-range wording; otherwise both the cursor and the result
        /// are shown.
        /// </summary>
        private void AddDescriptionToAnalysisControl(string position, double cursor, double? result)
        {
            AddDescription(position, result != null
                                        ? string.Format("At x = [[{0}]] y = [[{1}]]", FormatValueAsDefault(cursor),
                                                        FormatValueAsOutputMatxix(result.Value))
                                        : string.Format("x = [[{0}]] is out of the range of the plot", FormatValueAsDefault(cursor)));
        }

        /// <summary>
        /// Returns null when the evaluator reports an error string or when the "first" type has no
        /// points. An unspecified or "none" type, or any other type, returns the raw value; "first"
        /// and "manual" add a base X, so an expression of 2 with a first X of 10 gives 12.
        /// </summary>
        private double? CalculateCursor(List<DataPoint> dataPoints, DataPoint firstMeasuredPoint, string position)
        {
            var e = GetEvaluator();
            var cursorExpression = ReductionSettings.Cursor as string;
            double cursorFromExpression;
            if (
                !string.IsNullOrEmpty(e.EvaluateSafe(cursorExpression,
                                                     out cursorFromExpression)))
            {
                WriteToErrorAndCalculationLog(string.Format("Unable to evaluate Cursor expression for {0} position.",
                                                            position), position);
                return null;
            }

            var reductionSettings = ReductionSettings as MatrixTransformAnalysisTransformsTransformSettingsXYReductionYAtX;

            if (!reductionSettings.CursorTypeSpecified ||
                (reductionSettings.CursorTypeSpecified && reductionSettings.CursorType == MatrixTransformAnalysisTransformsTransformSettingsXYReductionYAtXCursorType.none))
            {
                return cursorFromExpression;
            }

            if (reductionSettings.CursorType == MatrixTransformAnalysisTransformsTransformSettingsXYReductionYAtXCursorType.first)
            {
                if (dataPoints.Count == 0)
                {
                    return null;
                }
                Logger.WriteCalculationLog(string.Format("Cursor = {0}, Offset = {1}, X = {2}", cursorFromExpression, dataPoints.First().X, cursorFromExpression + dataPoints.First().X), Logger.AnalysisLoggerLevel.Summary);
                return cursorFromExpression + dataPoints.First().X;
            }

            if (reductionSettings.CursorType == MatrixTransformAnalysisTransformsTransformSettingsXYReductionYAtXCursorType.manual)
            {
                Logger.WriteCalculationLog(string.Format("Cursor = {0}, Offset = {1}, X = {2}", cursorFromExpression, firstMeasuredPoint.X, cursorFromExpression + firstMeasuredPoint.X), Logger.AnalysisLoggerLevel.Summary);
                return cursorFromExpression + firstMeasuredPoint.X;
            }

            return cursorFromExpression;
        }

        /// <summary>
        /// Fails when the settings type check fails or when the Cursor expression is null or empty.
        /// </summary>
        protected override bool ValidateTransformSettings()
        {
            if (ValidateEvaluatorAndSettingsOfType<MatrixTransformAnalysisTransformsTransformSettingsXYReductionYAtX>())
            {
                if (string.IsNullOrEmpty(ReductionSettings.Cursor))
                {
                    WriteCalcErrorLogMatrixFlagged("Cursor settings required.");
                    return false;
                }
                return true;
            }
            return false;
        }

        public override NormeRex.Data.Xml.AnalysisControl CreateAnalysisControl(string id)
        {
            return GetAnalysisControl(id, "Y at X", "Position", true);
        }

        /// <summary>
        /// The used and unused series get distinct markers. The cursor lines appear only when a
        /// result point exists, while the XMin and XMax movable axes are added in every case.
        /// </summary>
        private void AddDataToAnalysisControl(List<DataPoint> allDataPoints, List<DataPoint> usedPoints, List<DataPoint> unusedPoints, DataPoint resPoint, string position, int zSeriesNum)
        {
            AddSeriesForPosition(usedPoints, position, NormeRex.Data.Helpers.PointType.Circle, zSeriesNum, 0);
            AddSeriesForPosition(unusedPoints, position, NormeRex.Data.Helpers.PointType.DiamondEmpty, zSeriesNum, 0);

            if (resPoint != null)
            {
                AddTwoLineFromPoint(allDataPoints, resPoint, position, string.Format("Cursor for {0}", position));
            }

            AddXMovableAxis(position, XMin, zSeriesNum, true);
            AddXMovableAxis(position, XMax, zSeriesNum, false);
        }
    }
}
