/*
 * Computes, for each position, the Y value of the curve at a configured X cursor, either directly
 * from a point that sits on the cursor or by linear interpolation between the two neighbouring
 * used points. ValidateTransformSettings must run before CalculatePosition, because it sets
 * CursorType, which CalculateCursor and GetCursorTypeName both read; until then CursorType holds
 * the enum's default value. CalculatePosition first turns the cursor expression into an absolute
 * X, then scans the used points for an exact match or a bracketing pair, and returns the Y or
 * null. Every return path also adds series, movable X-axis limits and a description for that
 * position to the analysis control.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using NormeRex.Analysis.Transforms;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;
using NormeRex.Data.Pmc;
using RangedResult = NormeRex.Analysis.Transforms.XYReductionBase<NormeRex.Data.Xml.TransformSettingsXYReductionYAtX>.DataPoints;

namespace NormeRex.Analysis.Core.Transforms.XYInputTransforms
{
    internal sealed class XYReductionYAtX : XYReductionBase<TransformSettingsXYReductionYAtX>
    {
        public XYReductionYAtX(Transform transform, PlugIns.ITransformContext transformContext) : base(transform, transformContext) { }

        /// <summary>
        /// Assigned only by ValidateTransformSettings, so it reflects the settings as of the last
        /// validation.
        /// </summary>
        TransformSettingsXYReductionYAtXCursorType CursorType { get; set; }

        protected override double? CalculatePosition(RangedResult dataPoints, string position)
        {
            // The first of all data points is passed as the offset for RelativeFromFirstMeasured,
            // while the used points supply the offset for RelativeFromFirstInRange.
            var cursor = CalculateCursor(dataPoints.UsedPoints, dataPoints.AllDataPoints.First());
            var zSeriesNum = GetPositionById(position);

            // A null cursor means the expression failed to evaluate; no result point is passed, so
            // no cursor lines are drawn.
            if (cursor == null)
            {
                AddDataToAnalysisControl(dataPoints.AllDataPoints, dataPoints.UsedPointsWithFlagged, dataPoints.UnusedPoints, null, position, zSeriesNum);
                AddDescription(position, "Unable to evaluate Cursor([[" + TransformSettings.Cursor + "]]) expression for " + position + " position.");
                return null;
            }

            // Only the first bracketing pair in list order is kept, but an exact match later in
            // the list still wins: for X values 1, 3, 2.5 and cursor 2.5, the pair at index 0 is
            // recorded, then the point at index 2 is returned directly.
            int startIndex = -1;
            for (int i = 0; i < dataPoints.UsedPoints.Count; i++)
            {
                var point = dataPoints.UsedPoints[i];
                // Exact floating-point equality, so a cursor that differs from a point's X by
                // rounding goes through interpolation instead.
                if (point.X == cursor.Value)
                {
                    CurrentLog.Write($"The data point ({point.X}, {point.Y})" +
                        $" falls exactly on the X cursor position({cursor.Value})", CalculationLogLevel.Info);
                    AddDataToAnalysisControl(dataPoints.AllDataPoints, dataPoints.UsedPointsWithFlagged, dataPoints.UnusedPoints, point, position, zSeriesNum);
                    AddDescriptionToAnalysisControl(position, cursor.Value, dataPoints.UsedPoints[i].Y);
                    return dataPoints.UsedPoints[i].Y;
                }
                else if (startIndex == -1 && i < dataPoints.UsedPoints.Count - 1)
                {
                    // Checking both directions lets descending X data bracket the cursor too; the
                    // strict comparisons leave points equal to the cursor to the exact-match
                    // branch.
                    if ((point.X < cursor.Value && dataPoints.UsedPoints[i + 1].X > cursor.Value)
                        || (point.X > cursor.Value && dataPoints.UsedPoints[i + 1].X < cursor.Value))
                    {
                        startIndex = i;
                    }
                }
            }

            // Reached when no pair brackets the cursor and no point matches it, which includes
            // having fewer than two used points.
            if (startIndex == -1 || startIndex == dataPoints.UsedPoints.Count - 1)
            {
                CurrentLog.Write($"The cursor X {cursor.Value} is out of the range of the data points.", CalculationLogLevel.Error);
                AddDataToAnalysisControl(dataPoints.AllDataPoints, dataPoints.UsedPointsWithFlagged, dataPoints.UnusedPoints, null, position, zSeriesNum);
                AddDescriptionToAnalysisControl(position, cursor.Value, null);
                return null;
            }

            var point1 = dataPoints.UsedPoints[startIndex];
            var point2 = dataPoints.UsedPoints[startIndex + 1];

            // The pair brackets the cursor strictly, so the two X values differ and the divisor is
            // never zero. For (2, 10) and (4, 20) with cursor 3: slope 5, shift 0, y 15.
            var slope = (point2.Y - point1.Y) / (point2.X - point1.X);
            var shift = point1.Y - slope * point1.X;
            var y = slope * cursor.Value + shift;

            // A synthetic point at the cursor X and interpolated Y is built so the cursor lines
            // pass through the result.
            AddDataToAnalysisControl(dataPoints.AllDataPoints, dataPoints.UsedPointsWithFlagged, dataPoints.UnusedPoints, new XYDataPoint(0, cursor.Value, y, true, false), position, zSeriesNum);
            AddDescriptionToAnalysisControl(position, cursor.Value, y);

            CurrentLog.Write(String.Format("The cursor X {0} falls between the data points ({1}, {2}) and ", cursor.Value, point1.X, point1.Y) +
                String.Format("({0}, {1}), the interpolated Y = {2}", point2.X, point2.Y, y), CalculationLogLevel.Info);
            return y;
        }

        /// <summary>
        /// A null result produces the out-of-range text; otherwise the X and Y are formatted with
        /// the axis units.
        /// </summary>
        private void AddDescriptionToAnalysisControl(string position, double cursor, double? result)
        {
            var output = result != null ? "At x = " + FormatValueAsDefault(cursor, XAxisUnits) +
                                             " y = " + FormatValueAsOutputMatrix(result.Value, YAxisUnits, null) :
                                            "x = " + FormatValueAsDefault(cursor, XAxisUnits) + " is out of the range of the plot";
            AddDescription(position, output);
        }

        /// <summary>
        /// Resolves the cursor to an absolute X. For an expression value of 5 with
        /// RelativeFromFirstInRange and a first used X of 10, the result is 15; with Absolute, or
        /// any other type, it stays 5.
        /// </summary>
        double? CalculateCursor(IReadOnlyList<XYDataPoint> dataPoints, XYDataPoint firstMeasuredPoint)
        {
            var cursorExpression = TransformSettings.Cursor;
            var calculateErrorMessage = GetEvaluator().TryEvaluateInCurrentCulture(cursorExpression, out double cursor);
            // A non-empty message marks failure, and the out value is then ignored.
            if (!String.IsNullOrEmpty(calculateErrorMessage))
            {
                CurrentLog.Write($"Unable to evaluate Cursor expression {cursorExpression}. {calculateErrorMessage}", CalculationLogLevel.Error);
                return null;
            }
            switch (CursorType)
            {
                case TransformSettingsXYReductionYAtXCursorType.RelativeFromFirstMeasured:
                    CurrentLog.Write($"Cursor = {cursor}, Offset = {firstMeasuredPoint.X}, X = {cursor + firstMeasuredPoint.X}", CalculationLogLevel.Info);
                    return cursor + firstMeasuredPoint.X;
                case TransformSettingsXYReductionYAtXCursorType.RelativeFromFirstInRange:
                    CurrentLog.Write($"Cursor = {cursor}, Offset = {dataPoints.First().X}, X = {cursor + dataPoints.First().X}", CalculationLogLevel.Info);
                    return cursor + dataPoints.First().X;
                default:
                    return cursor;
            }
        }

        /// <summary>
        /// Besides rejecting an empty cursor expression, this caches CursorType for the later
        /// calculation.
        /// </summary>
        protected override bool ValidateTransformSettings(out string errorMessage)
        {
            errorMessage = null;

            if (String.IsNullOrEmpty(TransformSettings.Cursor))
            {
                errorMessage = "Cursor settings required.";
                return false;
            }

            CursorType = GetCursorType();
            return true;
        }

        private TransformSettingsXYReductionYAtXCursorType GetCursorType()
        {
            // When the settings omit the cursor type, the cursor is treated as Absolute.
            if (!TransformSettings.CursorTypeSpecified)
            {
                return TransformSettingsXYReductionYAtXCursorType.Absolute;
            }
            return TransformSettings.CursorType;
        }

        /// <summary>
        /// Used and unused points are always charted, and so are the XMin and XMax movable axes;
        /// the cursor lines through resPoint are added only when a result point exists.
        /// </summary>
        private void AddDataToAnalysisControl(IReadOnlyList<XYDataPoint> allDataPoints, IReadOnlyList<XYDataPoint> usedPoints, IReadOnlyList<XYDataPoint> unusedPoints, XYDataPoint resPoint, string position, int zSeriesNum)
        {
            AddSeriesForPosition(usedPoints, position, PointType.Measurement, zSeriesNum, InputMatrix.ZIndex);
            AddSeriesForPosition(unusedPoints, position, PointType.NotIncluded, zSeriesNum, InputMatrix.ZIndex);

            if (resPoint != null)
            {
                AddTwoLineFromPoint(allDataPoints, resPoint, position, "Cursor for " + position);
            }

            AddXMovableAxis(position, XMin, zSeriesNum, true);
            AddXMovableAxis(position, XMax, zSeriesNum, false);
        }
        
        public override AnalysisControl CreateAnalysisControl(string id)
        {
            return GetAnalysisControl(id, "Y at X", "Position", true);
        }
        
        protected override IEnumerable<string> EnumerateTransformSettings()
        {
            foreach (var setting in base.EnumerateTransformSettings())
            {
                yield return setting;
            }
            yield return "Cursor: " + FormatSettingStringValue(TransformSettings.Cursor);
            yield return "Cursor Type: " + GetCursorTypeName();
        }

        /// <summary>
        /// Gives spaced display names for the two relative types; every other value falls back to
        /// the enum name.
        /// </summary>
        private string GetCursorTypeName()
        {
            switch (CursorType)
            {
                case TransformSettingsXYReductionYAtXCursorType.RelativeFromFirstMeasured:
                    return "Relative From First Measured";
                case TransformSettingsXYReductionYAtXCursorType.RelativeFromFirstInRange:
                    return "Relative From First In Range";
                default:
                    return CursorType.ToString();
            }
        }
    }
}
