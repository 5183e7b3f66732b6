/*
 * Computes, for one cursor, the Y value at an X position taken from an evaluated cursor
 * expression. It returns the Y of an unflagged point lying exactly on that X, or else interpolates
 * linearly between the first pair of consecutive unflagged points that straddle it.
 * ValidateSettingsCore has to run first because it fills CursorType, which both the position
 * calculation and the settings text read. Each outcome of CalculateArea adds the plotted series
 * through SetInterpolation and records a text entry for the cursor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Transforms;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.Data;
using NormeRex.Data.Xml;

namespace Charting
{
    /// <summary>
    /// A transform that reads the Y value at a cursor X position, interpolating linearly between data points.
    /// </summary>
    internal sealed class YAtXCursorTransform : XYReductionTransform2<TransformSettingsXYReductionYAtX>
    {
        /// <summary>
        /// Set only by ValidateSettingsCore, falling back to Absolute when the settings leave it
        /// unspecified; until validation runs it holds the enum's default value.
        /// </summary>
        private MatrixTransformAnalysisTransformsTransformSettingsXYReductionYAtXCursorType CursorType { get; set; }

        public YAtXCursorTransform(Transform transform, ITransformContext context)
            : base(transform, context)
        {
        }

        /// <summary>
        /// Returns null when the expression fails to evaluate or when no pair of unflagged points
        /// brackets the cursor. AllDataPoints must hold at least one point, because First() is read
        /// before anything else.
        /// </summary>
        protected override double? CalculateArea(DataPointPartition inputs, string cursor)
        {
            double? nullableX = GetCursorPosition(inputs.UnflaggedPoints, inputs.AllDataPoints.First());

            int fieldIndex = GetPositionNumber(cursor);
            if (!nullableX.HasValue)
            {
                SetInterpolation(inputs.AllDataPoints, inputs.UsedPoints, inputs.UnusedPoints, null, cursor, fieldIndex);
                AddTextContent(cursor, "Unable to evaluate Cursor([[" + TransformSettings.Cursor + "]]) expression for " + cursor + " position.");
                return null;
            }

            // Holds the left index of the first consecutive pair whose X values lie strictly on
            // opposite sides of the cursor, so it works for ascending or descending X. With X
            // values 0, 2, 4 and a cursor at 3, it becomes 1 because 2 < 3 < 4.
            var firstIndexOfXHigherThanPosition = -1;
            for (var i = 0; i < inputs.UnflaggedPoints.Count; i++)
            {
                var point = inputs.UnflaggedPoints[i];
                // An exact match returns that point's Y at once, even when a bracketing pair was
                // already found earlier in the loop.
                if (point.X == nullableX.Value)
                {
                    CurrentLog.Write(string.Format("The data point ({0}, {1}) falls exactly on the X cursor position({2})", point.X, point.Y, nullableX.Value), CalculationLogLevel.Detailed);
                    SetInterpolation(inputs.AllDataPoints, inputs.UsedPoints, inputs.UnusedPoints, point, cursor, fieldIndex);
                    CreateLogForXYPoint(cursor, nullableX.Value, inputs.UnflaggedPoints[i].Y);
                    return inputs.UnflaggedPoints[i].Y;
                }
                if (firstIndexOfXHigherThanPosition == -1)
                {
                    // The pair test reads index i + 1, so the last point is skipped to stay in
                    // range.
                    if (i < inputs.UnflaggedPoints.Count - 1) //We do not care for the last point
                    {
                        if ((point.X < nullableX.Value && (inputs.UnflaggedPoints[i + 1].X > nullableX.Value)) ||
                            (point.X > nullableX.Value && (inputs.UnflaggedPoints[i + 1].X < nullableX.Value)))
                        {
                            firstIndexOfXHigherThanPosition = i;
                        }
                    }
                }
            }

            // A value of -1 means no pair brackets the cursor, for example when the cursor lies
            // beyond both ends or there are fewer than two unflagged points.
            if (firstIndexOfXHigherThanPosition == -1 || firstIndexOfXHigherThanPosition == inputs.UnflaggedPoints.Count - 1)
            {
                CurrentLog.Write(string.Format("The cursor X {0} is out of the range of the data points.", nullableX.Value), CalculationLogLevel.Error);
                SetInterpolation(inputs.AllDataPoints, inputs.UsedPoints, inputs.UnusedPoints, null, cursor, fieldIndex);
                CreateLogForXYPoint(cursor, nullableX.Value, null);
                return null;
            }

            //Linear interpolation
            var point1 = inputs.UnflaggedPoints[firstIndexOfXHigherThanPosition];
            var point2 = inputs.UnflaggedPoints[firstIndexOfXHigherThanPosition + 1];
            // The two X values lie strictly on opposite sides of the cursor, so the denominator
            // cannot be zero. For points (2, 10) and (4, 20) with the cursor at 3: m = 5, b = 0, y
            // = 15.
            var m = (point2.Y - point1.Y) / (point2.X - point1.X);
            var b = point1.Y - m * point1.X;
            var y = m * nullableX.Value + b;
            // The synthetic point carries replicate 0 and is marked interpolated, so min/max lines
            // are drawn through it.
            SetInterpolation(inputs.AllDataPoints, inputs.UsedPoints, inputs.UnusedPoints, new XYDataPoint(0 /*Replicate*/, nullableX.Value, y, true/*Interpolated*/, false/*ProcessedByTransform*/), cursor, fieldIndex);
            CreateLogForXYPoint(cursor, nullableX.Value, y);
            CurrentLog.Write(string.Format("The cursor X {0} falls between the data points ({1}, {2}) and " + "({3}, {4}), the interpolated Y = {5}",
                nullableX.Value, point1.X, point1.Y, point2.X, point2.Y, y),
                CalculationLogLevel.Detailed);
            return y;
        }

        /// <summary>
        /// A null y produces the out-of-range wording. Otherwise X uses default formatting and Y
        /// uses output-matrix formatting in the culture held by CultureHolder.
        /// </summary>
        private void CreateLogForXYPoint(string cursor, double x, double? y)
        {
            string text;
            if (!y.HasValue)
            {
                text = "x = " + FormatValueAsDefault(x, XAxisUnits) + " is out of the range of the plot";
            }
            else
            {
                text = "At x = " + FormatValueAsDefault(x, XAxisUnits) + " y = " + FormatValueAsOutputMatrix(y.Value, YAxisUnits, CultureHolder.Culture);
            }
            AddTextContent(cursor, text);
        }

        /// <summary>
        /// Any non-empty message from the evaluator counts as failure and yields null. Otherwise
        /// the numeric value is offset by the cursor type. With an expression value of 5 and a
        /// first measured X of 10, RelativeFromFirstMeasured gives 15. RelativeFromFirstInRange
        /// uses the first unflagged X instead, and every other type uses the raw value.
        /// </summary>
        private double? GetCursorPosition(IReadOnlyList<XYDataPoint> unflaggedPoints, XYDataPoint firstPoint)
        {

            string cleanExpression = TransformSettings.Cursor;

            string messageString;
            double exoressionDbouleValue;
            messageString = GetEvaluator().TryEvaluateInCurrentCulture(cleanExpression, out exoressionDbouleValue);
            if (!String.IsNullOrEmpty(messageString))
            {
                CurrentLog.Write("Unable to evaluate Cursor expression " + cleanExpression + ". " + messageString, CalculationLogLevel.Error);
                return null;
            }

            switch (CursorType)
            {
                case MatrixTransformAnalysisTransformsTransformSettingsXYReductionYAtXCursorType.RelativeFromFirstMeasured:
                    CurrentLog.Write(string.Format("Cursor = {0}, Offset = {1}, X = {2}", exoressionDbouleValue, firstPoint.X, exoressionDbouleValue + firstPoint.X), CalculationLogLevel.Detailed);
                    return exoressionDbouleValue + firstPoint.X;

                case MatrixTransformAnalysisTransformsTransformSettingsXYReductionYAtXCursorType.RelativeFromFirstInRange:
                    CurrentLog.Write(string.Format("Cursor = {0}, Offset = {1}, X = {2}", exoressionDbouleValue, unflaggedPoints.First().X, exoressionDbouleValue + unflaggedPoints.First().X), CalculationLogLevel.Detailed);
                    return exoressionDbouleValue + unflaggedPoints.First().X;
                default:
                    return exoressionDbouleValue;
            }
        }

        /// <summary>
        /// Fails only when Cursor is null or empty; on success it caches CursorType for later
        /// calculation and display.
        /// </summary>
        protected override bool ValidateSettingsCore(out string error)
        {
            error = null;
            if (string.IsNullOrEmpty(TransformSettings.Cursor))
            {
                error = "Cursor settings required.";
                return false;
            }
            CursorType = GetCursorType();
            return true;
        }

        private MatrixTransformAnalysisTransformsTransformSettingsXYReductionYAtXCursorType GetCursorType()
        {
            if (!TransformSettings.CursorTypeSpecified)
            {
                //Default to "Absolute"
                return MatrixTransformAnalysisTransformsTransformSettingsXYReductionYAtXCursorType.Absolute;
            }

            return TransformSettings.CursorType;
        }

        /// <summary>
        /// Used points are added as normal and unused points as excluded. Min/max lines are added
        /// only when a point was found or interpolated. Extreme series are added at XMin and XMax
        /// in every case.
        /// </summary>
        private void SetInterpolation(IReadOnlyList<XYDataPoint> allDataPoints, IReadOnlyList<XYDataPoint> usedPoints, IReadOnlyList<XYDataPoint> unusedPoints, XYDataPoint interpolatedPoint, string cursor, int fieldIndex)
        {
            AddFlaggableSeries(usedPoints, cursor, PointType.Normal, fieldIndex, InputMatrix.ZIndex);
            AddFlaggableSeries(unusedPoints, cursor, PointType.Excluded, fieldIndex, InputMatrix.ZIndex);
            if (!ReferenceEquals(interpolatedPoint, null))
            {
                AddMinMaxLines(allDataPoints, interpolatedPoint, cursor, "Cursor for " + cursor);
            }
            AddExtremeSeries(cursor, XMin, fieldIndex, true);
            AddExtremeSeries(cursor, XMax, fieldIndex, false);
        }

        public override AnalysisControl CreateAnalysisControl(string id)
        {
            return BuildAnalysisControl(id, "Y at X", "Position", true);
        }

        /// <summary>
        /// The base class settings lines come first, followed by the two cursor lines.
        /// </summary>
        protected override IEnumerable<string> EnumerateTransformSettings()
        {
            //Reuse base class settings
            foreach (string setting in base.EnumerateTransformSettings())
            {
                yield return setting;
            }

            //Cursor
            yield return "Cursor: " + FormatSettingStringValue(TransformSettings.Cursor);
            yield return "Cursor Type: " + GetCursorTypeString();
        }

        /// <summary>
        /// The two relative types get spaced labels; any other type falls back to its enum name.
        /// </summary>
        private string GetCursorTypeString()
        {
            switch (CursorType)
            {
                case MatrixTransformAnalysisTransformsTransformSettingsXYReductionYAtXCursorType.RelativeFromFirstMeasured:
                    return "Relative From First Measured";
                case MatrixTransformAnalysisTransformsTransformSettingsXYReductionYAtXCursorType.RelativeFromFirstInRange:
                    return "Relative From First In Range";
                default:
                    return CursorType.ToString();
            }
        }
    }
}
