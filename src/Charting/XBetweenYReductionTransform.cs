/*
 * Measures the X distance between the first two places where a series crosses a horizontal line at
 * a cursor Y value. The cursor comes from an evaluated expression. Depending on CursorType, which
 * ValidateSettingsCore sets, it may be offset by the Y of the first measured point or of the first
 * unflagged point. CalculateArea finds crossings by exact hits or by linear interpolation between
 * neighbouring unflagged points, then logs, writes text and draws chart series through
 * CopyDataSeriesToResultBySeriesIndex. The series is still plotted on every failure path, but only
 * when two or more crossings are found does a number come back instead of null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Transforms;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;

namespace Charting
{
    /// <summary>
    /// The generic settings type supplies the Cursor expression and the optional CursorType, both
    /// read through TransformSettings.
    /// </summary>
    internal sealed class XBetweenYReductionTransform : XYReductionTransform2<TransformSettingsXYReductionXBetweenY>
    {
        /// <summary>
        /// Assigned only in ValidateSettingsCore, so validation must run before EvaluateCursor or
        /// GetCursorTypeName for them to reflect the settings; until then this holds whatever value
        /// it had.
        /// </summary>
        private MatrixTransformAnalysisTransformsTransformSettingsXYReductionXBetweenYCursorType CursorType { get; set; }

        public XBetweenYReductionTransform(Transform transform, ITransformContext transformContext) : base(transform, transformContext)
        {
        }

        protected override double? CalculateArea(DataPointPartition seriesData, string dependentColumnName)
        {
            // First() on AllDataPoints runs before anything else, so the partition must hold at
            // least one point even when the cursor is absolute.
            var yValue = EvaluateCursor(seriesData.UnflaggedPoints, seriesData.AllDataPoints.First());
            var positionNumber = GetPositionNumber(dependentColumnName);

            // A failed evaluation still plots used and unused points and the X extremes, but with
            // no result lines, before returning null.
            if (yValue == null)
            {
                CopyDataSeriesToResultBySeriesIndex(
                    seriesData.AllDataPoints,
                    seriesData.UsedPoints,
                    seriesData.UnusedPoints,
                    null,
                    dependentColumnName,
                    positionNumber
                );

                AddTextContent(dependentColumnName, $@"Unable to evaluate Cursor([[{TransformSettings.Cursor}]]) expression for {dependentColumnName} position.");

                return null;
            }

            var y = (double)yValue;

            var xPoints = new List<double>();

            // Scans neighbours in stored order. An exact hit adds the point's own X; otherwise a
            // strict change of side between this point and the next adds an interpolated X.
            // Because the crossing test is strict, a neighbour lying exactly on y is recorded
            // once, by its own exact hit, and not a second time by interpolation.
            for (var i = 0; i < seriesData.UnflaggedPoints.Count; i++)
            {
                var point = seriesData.UnflaggedPoints[i];

                if (point.Y == y)
                {
                    CurrentLog.Write($@"The data point ({point.X}, {point.Y}) falls exactly on the Y cursor position({y})",
                        CalculationLogLevel.Detailed);

                    xPoints.Add(point.X);
                }
                else if (i < seriesData.UnflaggedPoints.Count - 1)
                {
                    if ((point.Y < y && seriesData.UnflaggedPoints[i + 1].Y > y) ||
                        (point.Y > y && seriesData.UnflaggedPoints[i + 1].Y < y))
                    {
                        var p1 = seriesData.UnflaggedPoints[i];
                        var p2 = seriesData.UnflaggedPoints[i + 1];

                        // Solves the line through p1 and p2 for y. Example: p1 = (1, 2), p2 = (3,
                        // 6), y = 4 gives slope 2, intercept 0 and newX 2. The slope is never zero
                        // here, because the strict test requires p1.Y and p2.Y to differ.
                        var slope = (p2.Y - p1.Y) / (p2.X - p1.X);
                        var intercept = p1.Y - slope * p1.X;
                        var newX = (y - intercept) / slope;
                        xPoints.Add(newX);
                    }
                }
            }

            // No exact hit and no change of side means the cursor lies wholly above or below the
            // unflagged points.
            if (!xPoints.Any())
            {
                CurrentLog.Write($@"The cursor Y {y} is out of the range of the data points.",
                    CalculationLogLevel.Error);

                AddTextContent(dependentColumnName, $@"Plot does not cross y = [[{FormatValueAsDefault(y, "")}]]");

                CopyDataSeriesToResultBySeriesIndex(
                    seriesData.AllDataPoints,
                    seriesData.UsedPoints,
                    seriesData.UnusedPoints,
                    null,
                    dependentColumnName,
                    positionNumber
                );

                return null;
            }

            // A single crossing leaves no span to measure. A horizontal marker across the full X
            // range of all points shows where the cursor lies, and null is returned.
            if (xPoints.Count == 1)
            {
                CurrentLog.Write($@"The cursor Y = {FormatValueAsDefault(y, "")} is only crossed once.",
                    CalculationLogLevel.Detailed);

                AddTextContent(dependentColumnName, $@"The cursor Y = {FormatValueAsDefault(y, "")} is only crossed once.");

                var cursorLine = new List<XYDataPoint>
                    {
                        new XYDataPoint(0, seriesData.AllDataPoints.Min(p => p.X), y, true),
                        new XYDataPoint(1, seriesData.AllDataPoints.Max(p => p.X), y, true)
                    };

                AddMarkerSeries(cursorLine, dependentColumnName, PointType.CopyFit, GetPositionNumber(dependentColumnName));

                CopyDataSeriesToResultBySeriesIndex(
                    seriesData.AllDataPoints,
                    seriesData.UsedPoints,
                    seriesData.UnusedPoints,
                    null,
                    dependentColumnName,
                    positionNumber
                );

                return null;
            }

            // Only the first two crossings in scan order are used, and any later ones are ignored.
            // The difference keeps its sign, so it is negative when the second crossing has the
            // smaller X.
            var x1 = xPoints[0];
            var x2 = xPoints[1];
            var difference = x2 - x1;

            CurrentLog.Write($@"Plot crosses y = {y} at X1 = {x1} and X2 = {x2}, difference = {difference}",
                CalculationLogLevel.Detailed);

            AddTextContent(dependentColumnName, $@"Plot crosses y = {FormatValueAsDefault(y, YAxisUnits)} at X1 = {FormatValueAsInputMatrix(x1, XAxisUnits)} and X2 = {FormatValueAsInputMatrix(x2, XAxisUnits)}, difference = {FormatValueAsOutputMatrix(difference, XAxisUnits, CultureHolder.Culture)}");

            // CopyDataSeriesToResultBySeriesIndex reads elements 0 and 1 of this list to draw the
            // drop lines, the difference line and the annotation.
            var intersectionLine = new List<XYDataPoint>
                {
                    new XYDataPoint(0, x1, y, true),
                    new XYDataPoint(0, x2, y, true)
                };

            CopyDataSeriesToResultBySeriesIndex(
                seriesData.AllDataPoints,
                seriesData.UsedPoints,
                seriesData.UnusedPoints,
                intersectionLine,
                dependentColumnName,
                positionNumber
            );

            return difference;
        }

        private double? EvaluateCursor(IReadOnlyList<XYDataPoint> points, XYDataPoint firstMeasured)
        {
            var expression = TransformSettings.Cursor;

            // A non-empty message from the evaluator means failure, and yCursor is then not used.
            var exceptionMessage = GetEvaluator().TryEvaluateInCurrentCulture(expression, out double yCursor);

            if (!string.IsNullOrEmpty(exceptionMessage))
            {
                CurrentLog.Write(
                    $@"Unable to evaluate Cursor expression {expression}. {exceptionMessage}",
                    CalculationLogLevel.Error
                );

                return null;
            }

            // Example: a cursor expression of -3 with a reference Y of 10 gives 7 in either
            // relative mode. Absolute and any other value return the expression result unchanged.
            switch (CursorType)
            {
                case MatrixTransformAnalysisTransformsTransformSettingsXYReductionXBetweenYCursorType.RelativeFromFirstMeasured:
                    CurrentLog.Write(
                        $@"Cursor = {yCursor}, Offset = {firstMeasured.Y}, Y = {yCursor + firstMeasured.Y}",
                        CalculationLogLevel.Detailed
                    );

                    return yCursor + firstMeasured.Y;

                // Offsets from the first unflagged point, which differs from the first measured
                // point when leading points are flagged; First() throws if there are no unflagged
                // points.
                case MatrixTransformAnalysisTransformsTransformSettingsXYReductionXBetweenYCursorType.RelativeFromFirstInRange:

                    CurrentLog.Write(
                        $@"Cursor = {yCursor}, Offset = {points.First().Y}, Y = {yCursor + points.First().Y}",
                        CalculationLogLevel.Detailed
                    );

                    return yCursor + points.First().Y;
            }

            return yCursor;
        }

        protected override bool ValidateSettingsCore(out string invalidParameterReason)
        {
            invalidParameterReason = null;

            // A null or empty Cursor fails validation before CursorType is assigned, so CursorType
            // keeps its previous value.
            if (string.IsNullOrEmpty(TransformSettings.Cursor))
            {
                invalidParameterReason = "Cursor settings required";
                return false;
            }

            CursorType = GetCursorType();

            return true;
        }

        private MatrixTransformAnalysisTransformsTransformSettingsXYReductionXBetweenYCursorType GetCursorType()
        {
            // When the serialized settings omit the type, the Specified flag is false and the
            // cursor is treated as absolute.
            return TransformSettings.CursorTypeSpecified ?
                TransformSettings.CursorType :
                MatrixTransformAnalysisTransformsTransformSettingsXYReductionXBetweenYCursorType.Absolute;
        }

        /// <summary>
        /// Plots used points as Y and unused points as Copy at the input matrix z-index, then the
        /// result geometry if any, then always the XMin and XMax extreme series. When resultValues
        /// is not null it must hold at least two points.
        /// </summary>
        private void CopyDataSeriesToResultBySeriesIndex(
            IReadOnlyList<XYDataPoint> allDataPoints,
            IReadOnlyList<XYDataPoint> usedPoints,
            IReadOnlyList<XYDataPoint> unusedPoints,
            IReadOnlyList<XYDataPoint> resultValues,
            string dependentColumnName,
            int positionNumber
        )
        {
            AddFlaggableSeries(
                usedPoints,
                dependentColumnName,
                PointType.Y,
                positionNumber,
                InputMatrix.ZIndex
            );

            AddFlaggableSeries(
                unusedPoints,
                dependentColumnName,
                PointType.Copy,
                positionNumber,
                InputMatrix.ZIndex
            );

            if (resultValues != null)
            {
                // Both drop lines run from a crossing down to the lowest Y among all points of the
                // partition, not only the unflagged ones.
                var yMin = allDataPoints.Min(p => p.Y);

                var firstDropLine = new List<XYDataPoint>
                    {
                        new XYDataPoint(resultValues[0].Index, resultValues[0].X, resultValues[0].Y, true),
                        new XYDataPoint(resultValues[0].Index, resultValues[0].X, yMin, true)
                    };

                var secondDropLine = new List<XYDataPoint>
                    {
                        new XYDataPoint(resultValues[1].Index, resultValues[1].X, resultValues[1].Y, true),
                        new XYDataPoint(resultValues[1].Index, resultValues[1].X, yMin, true)
                    };

                var differenceLine = new List<XYDataPoint>
                    {
                        new XYDataPoint(resultValues[0].Index, resultValues[0].X, resultValues[0].Y, true),
                        new XYDataPoint(resultValues[1].Index, resultValues[1].X, resultValues[1].Y, true)
                    };

                var resultPositionNumber = GetPositionNumber(dependentColumnName);

                // The three marker lines share one position number, taken again from the column
                // name rather than from the positionNumber argument.
                AddMarkerSeries(firstDropLine, dependentColumnName, PointType.CopyFit, resultPositionNumber);
                AddMarkerSeries(secondDropLine, dependentColumnName, PointType.CopyFit, resultPositionNumber);
                AddMarkerSeries(differenceLine, dependentColumnName, PointType.CopyFit, resultPositionNumber);

                // The annotation is anchored at the first crossing only.
                AddAnnotation(resultValues[0], dependentColumnName, $@"Difference for {dependentColumnName}", PointType.CopyFit);
            }

            // The extremes are added on every path, after any result lines.
            AddExtremeSeries(
                dependentColumnName,
                XMin,
                positionNumber,
                true
            );

            AddExtremeSeries(
                dependentColumnName,
                XMax,
                positionNumber,
                false
            );
        }

        public override AnalysisControl CreateAnalysisControl(string id) => BuildAnalysisControl(id, "X Between Y", "Position", true);

        /// <summary>
        /// Base settings are listed first, then the cursor expression and its readable type, which
        /// reflects CursorType as last set by validation.
        /// </summary>
        protected override IEnumerable<string> EnumerateTransformSettings()
        {
            foreach (var baseItem in base.EnumerateTransformSettings())
            {
                yield return baseItem;
            }

            yield return $@"Cursor: {FormatSettingStringValue(TransformSettings.Cursor)}";
            yield return $@"Cursor Type: {GetCursorTypeName()}";
        }

        private string GetCursorTypeName()
        {
            // The two relative modes get spaced display names; any other value, including
            // Absolute, falls back to the enum's own name.
            return CursorType switch
            {
                MatrixTransformAnalysisTransformsTransformSettingsXYReductionXBetweenYCursorType.RelativeFromFirstMeasured => "Relative From First Measured",
                MatrixTransformAnalysisTransformsTransformSettingsXYReductionXBetweenYCursorType.RelativeFromFirstInRange => "Relative From First In Range",
                _ => CursorType.ToString()
            };
        }
    }
}
