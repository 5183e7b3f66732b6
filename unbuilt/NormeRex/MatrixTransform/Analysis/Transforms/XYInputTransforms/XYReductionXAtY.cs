/*
 * Finds the X at which a position's used, unflagged points cross a Y cursor, using linear
 * interpolation between neighbouring points. CalcData evaluates the cursor expression through
 * CalculateCursor, which can offset it by a first point's Y. It then returns an exact-match X or
 * an interpolated X, which CalculateResult can offset by a first point's X. Every path draws the
 * used and unused series and the X axes through AddDataToAnalysisControl and adds a description.
 * An unusable cursor, or one outside the data, yields null.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Expressions;
using NormeRex.Data.Helpers;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;
using NormeRex.Data.Xml.TransformAnalysis.ExceptionWarningTypes;
using NormeRex.MatrixTransform.Analysis.Helpers;

namespace NormeRex.MatrixTransform.Analysis.Transforms.XYInputTransforms
{
    public class XYReductionXAtY : XYReductionBase
    {
        public XYReductionXAtY(MatrixTransformAnalysisTransformsTransform transform, Layout layoutDetails)
            : base(transform, layoutDetails)
        {
        }

        protected override double? CalcData(List<DataPoint> allDataPoints, string position)
        {
            // Unused points and all used points are only drawn; the crossing search uses just the
            // used, unflagged points, in list order.
            var dataPoints = allDataPoints.Where(x => !x.IsUsed).ToList();
            var usedPoints = allDataPoints.Where(x => x.IsUsed && !x.IsFlagged).ToList();
            var allUsedPoints = allDataPoints.Where(x => x.IsUsed).ToList();
            // allDataPoints must be non-empty, because its first point is the base for the
            // Measured cursor and result offsets.
            var cursor = CalculateCursor(usedPoints, allDataPoints.First(), position);
            var zSeriesNum = GetPositionById(position, LayoutDetails.Width);
            // If the cursor cannot be evaluated, the series are still drawn without a result
            // point, the failure is described, and null is returned.
            if (cursor == null)
            {
                AddDataToAnalysisControl(allDataPoints, allUsedPoints, dataPoints, null, position, zSeriesNum);
                AddDescription(position, string.Format("Unable to evaluate Cursor([[{0}]]) expression for {1} position.", ReductionSettings.Cursor, position));
                return null;
            }
            else
            {
                // One pass does two jobs. Any point whose Y equals the cursor returns at once.
                // Otherwise i records the first segment (j, j+1) whose Y values lie strictly on
                // opposite sides of the cursor. An exact match anywhere therefore wins over an
                // earlier crossing segment.
                int i = -1;
                for (var j = 0; j < usedPoints.Count; j++)
                {
                    var point = usedPoints[j];
                    if (point.Y == cursor.Value)
                    {
                        Logger.WriteCalculationLog(
                            string.Format("The data point ({0}, {1}) falls exactly on the Y cursor position({2})", point.X, point.Y, cursor.Value), Logger.AnalysisLoggerLevel.Summary);
                        var res = CalculateResult(usedPoints, allDataPoints.First(), point.X);
                        AddDataToAnalysisControl(allDataPoints, allUsedPoints, dataPoints, point, position, zSeriesNum);
                        AddDescriptionToAnalysisControl(position, cursor.Value, res);
                        return res;
                    }
                    else
                    {
                        // A segment whose endpoint equals the cursor is not recorded here, because
                        // the exact-match branch returns when the loop reaches that endpoint.
                        if (i == -1)
                            if (j < usedPoints.Count - 1)
                                if ((point.Y < cursor.Value && usedPoints[j + 1].Y > cursor.Value) ||
                                    (point.Y > cursor.Value && usedPoints[j + 1].Y < cursor.Value))
                                    i = j;
                    }
                }
                // i stays -1 when no segment straddles the cursor, e.g. a cursor above every Y or
                // fewer than two used, unflagged points.
                if (i == -1 || i == usedPoints.Count - 1)
                {
                    WriteToErrorAndCalculationLog(string.Format("The cursor Y {0} is out of the range of the data points.", cursor.Value), position, -1);
                    AddDataToAnalysisControl(allDataPoints, allUsedPoints, dataPoints, null, position, zSeriesNum);
                    AddDescriptionToAnalysisControl(position, cursor.Value, null);
                    return null;
                }
                var firstPoint = usedPoints[i];
                var nextPoint = usedPoints[i + 1];
                // This is the line through the two straddling points, solved for X. For example,
                // (1,2) and (3,6) with cursor 4 give m=2, n=0 and X=(4-0)/2=2. The strict crossing
                // test makes the two Y values differ, so m is not zero.
                var m = (nextPoint.Y - firstPoint.Y) / (nextPoint.X - firstPoint.X);
                var n = firstPoint.Y - m * firstPoint.X;
                var res1 = (cursor.Value - n) / m;
                var result = CalculateResult(usedPoints, allDataPoints.First(), res1);
                // The result point is drawn at the (possibly offset) result X and the cursor Y.
                AddDataToAnalysisControl(allDataPoints, allUsedPoints, dataPoints, new DataPoint(0, result, cursor.Value, true, false), position, zSeriesNum);
                AddDescriptionToAnalysisControl(position, cursor.Value, result);
                Logger.WriteCalculationLog(string.Format("The cursor Y {0} falls between the data points ({1}, {2}) and ({3}, {4}), the interpolated X = {5}",
                    cursor.Value, firstPoint.X, firstPoint.Y, nextPoint.X, nextPoint.Y, result), Logger.AnalysisLoggerLevel.Summary);
                return result;
            }
        }

        /// <summary>
        /// Null results come only from the out-of-range path here, so they are described as the
        /// plot not crossing the cursor.
        /// </summary>
        private void AddDescriptionToAnalysisControl(string position, double cursor, double? result)
        {
            AddDescription(position, result != null
                ? string.Format("Plot crosses y = [[{0}]] at [[{1}]]", FormatValueAsDefault(cursor), FormatValueAsOutputMatxix(result.Value))
                : string.Format("Plot does not cross y = [[{0}]]", FormatValueAsDefault(cursor)));
        }

        /// <summary>
        /// Evaluates the Cursor expression; a non-empty string from EvaluateSafe means failure,
        /// which is logged and returns null. An unspecified or Absolute cursor type returns the
        /// value as is. Flagged and Measured types add a base Y, turning a relative cursor into an
        /// absolute one.
        /// </summary>
        private double? CalculateCursor(List<DataPoint> dataPoints, DataPoint firstMeasuredPoint, string position)
        {
            var evaluator = GetEvaluator();
            double cursor;
            if (!string.IsNullOrEmpty(EvaluatorHelper.EvaluateSafe(evaluator, ReductionSettings.Cursor as string, out cursor)))
            {
                WriteToErrorAndCalculationLog(string.Format("Unable to evaluate Cursor expression for {0} position.", position), position, -1);
                return null;
            }
            else
            {
                var settings = ReductionSettings as MatrixTransformAnalysisTransformsTransformSettingsXYReductionXAtY;
                if (settings.CursorTypeSpecified == false || (settings.CursorTypeSpecified && settings.CursorType == MatrixTransformAnalysisTransformsTransformSettingsXYReductionXAtYCursorType.Absolute))
                {
                    return cursor;
                }
                else
                {
                    // Flagged offsets from the first used, unflagged point; there is no cursor when
                    // there is none.
                    if (settings.CursorType == MatrixTransformAnalysisTransformsTransformSettingsXYReductionXAtYCursorType.Flagged)
                    {
                        if (!dataPoints.Any())
                            return null;
                        Logger.WriteCalculationLog(string.Format("Cursor = {0}, Offset = {1}, Y = {2}", cursor, dataPoints.First().Y, cursor + dataPoints.First().Y), Logger.AnalysisLoggerLevel.Summary);
                        // For example, a cursor of 5 with a first used, unflagged Y of 10 gives an
                        // absolute cursor of 15.
                        return cursor + dataPoints.First().Y;
                    }
                    if (settings.CursorType == MatrixTransformAnalysisTransformsTransformSettingsXYReductionXAtYCursorType.Measured)
                    {
                        Logger.WriteCalculationLog(string.Format("Cursor = {0}, Offset = {1}, Y = {2}", cursor, firstMeasuredPoint.Y, cursor + firstMeasuredPoint.Y), Logger.AnalysisLoggerLevel.Summary);
                        // The Measured base is the first point of the whole list, whether used,
                        // unused or flagged.
                        return cursor + firstMeasuredPoint.Y;
                    }
                }
            }
            // Cursor types other than Absolute, Flagged and Measured fall through to the raw
            // value.
            return cursor;
        }

        /// <summary>
        /// Converts an absolute X into the reported result. Absolute or unspecified modes return it
        /// unchanged, while Flagged and Measured subtract a base X. For example, X 7 with a base X
        /// of 2 gives 5. Other modes also return X unchanged.
        /// </summary>
        private double CalculateResult(List<DataPoint> dataPoints, DataPoint firstMeasuredPoint, double absoluteX)
        {
            var settings = ReductionSettings as MatrixTransformAnalysisTransformsTransformSettingsXYReductionXAtY;
            if (settings.ResultIsSpecified == false ||
                (settings.CursorTypeSpecified && settings.ResultIs == MatrixTransformAnalysisTransformsTransformSettingsXYReductionXAtYResultIs.Absolute))
            {
                return absoluteX;
            }
            if (settings.ResultIs == MatrixTransformAnalysisTransformsTransformSettingsXYReductionXAtYResultIs.Flagged)
            {
                Logger.WriteCalculationLog(string.Format("Result = {0}, Offset = {1}, X = {2}", absoluteX, dataPoints.First().X, absoluteX - dataPoints.First().X), Logger.AnalysisLoggerLevel.Summary);
                // dataPoints is non-empty here, since both callers pass used, unflagged points
                // that contain either the matched point or the straddling pair.
                return absoluteX - dataPoints.First().X;
            }
            if (settings.ResultIs == MatrixTransformAnalysisTransformsTransformSettingsXYReductionXAtYResultIs.Measured)
            {
                Logger.WriteCalculationLog(string.Format("Result = {0}, Offset = {1}, X = {2}", absoluteX, firstMeasuredPoint.X, absoluteX - firstMeasuredPoint.X), Logger.AnalysisLoggerLevel.Summary);
                return absoluteX - firstMeasuredPoint.X;
            }
            return absoluteX;
        }

        /// <summary>
        /// Beyond the settings-type check, a non-empty Cursor expression is required, because
        /// CalcData cannot evaluate a cursor without one.
        /// </summary>
        protected override bool ValidateTransformSettings()
        {
            if (!ValidateEvaluatorAndSettingsOfType<MatrixTransformAnalysisTransformsTransformSettingsXYReductionXAtY>())
                return false;
            if (string.IsNullOrEmpty(ReductionSettings.Cursor))
            {
                WriteCalcErrorLogMatrixFlagged("Cursor settings required.");
                return false;
            }
            return true;
        }

        public override AnalysisControl CreateAnalysisControl(string id)
        {
            return GetAnalysisControl(id, "X at Y", "Position", true);
        }

        /// <summary>
        /// The cursor lines through resPoint are drawn over the full point list, and only when a
        /// result point exists.
        /// </summary>
        private void AddDataToAnalysisControl(List<DataPoint> allDataPoints, List<DataPoint> usedPoints, List<DataPoint> unusedPoints, DataPoint resPoint, string position, int zSeriesNum)
        {
            AddSeriesForPosition(usedPoints, position, PointType.Used, zSeriesNum, 0);
            AddSeriesForPosition(unusedPoints, position, PointType.NotUsed, zSeriesNum, 0);
            if (resPoint != null)
                AddTwoLineFromPoint(allDataPoints, resPoint, position, string.Format("Cursor for {0}", position));
            AddXMovableAxis(position, XMin, zSeriesNum, true);
            AddXMovableAxis(position, XMax, zSeriesNum, false);
        }
    }
}
