/*
 * Measures the X distance between the first two places where an XY plot crosses a horizontal
 * cursor level, once for each position. CalcData gets the level from CalculateCursor and then
 * walks the used, unflagged points in order. It collects exact hits and linearly interpolated
 * crossings, and returns the second crossing's X minus the first. On each failure path it returns
 * null, writes a description and still draws the position's series through
 * AddDataToAnalysisControl.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Expressions;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.Helpers;
using NormeRex.MatrixTransform.Analysis.Logger;
using NormeRex.Data.Helpers;
using static NormeRex.Data.Layout.LayoutDetails;

namespace NormeRex.MatrixTransform.Analysis.Transforms.XYInputTransforms
{
    public class XYReductionXBetweenY : XYReductionBase
    {
        public XYReductionXBetweenY(MatrixTransformAnalysisTransformsTransform transform, Layout layoutDetails) : base(transform, layoutDetails)
        {
        }

        /// <summary>
        /// Needs at least one point in allDataPoints, since First() throws on an empty sequence.
        /// Returns null when the cursor cannot be evaluated, when the plot never reaches the level,
        /// or when it crosses only once.
        /// </summary>
        protected override double? CalcData(List<DataPoint> allDataPoints, string position)
        {
            // The three lists differ on purpose. Crossings are searched only in used, unflagged
            // points, but the plot shows every used point, flagged or not, and draws unused points
            // separately.
            var unusedDataPoints = allDataPoints.Where(x => !x.IsUsed).ToList();
            var usedPoints = allDataPoints.Where(x => x.IsUsed && !x.IsFlagged).ToList();
            var dataPoints = allDataPoints.Where(x => x.IsUsed).ToList();

            var cursor = CalculateCursor(usedPoints, allDataPoints.First(), position);
            var zSeriesNum = GetPositionById(position, LayoutDetails.Width);
            if (cursor == null)
            {
                AddDataToAnalysisControl(allDataPoints, dataPoints, unusedDataPoints, null, position, zSeriesNum);
                AddDescription(position, String.Format("Unable to evaluate Cursor([[{0}]]) expression for {1} position.", ReductionSettings.Cursor, position));
                return null;
            }

            int firstCrossing = -1;

            var crossingPoints = new List<Double>();
            // Crossings are collected in the order of the used points, so crossingPoints[0] is the
            // earliest crossing along the list, not the smallest X.
            for (int j = 0; j < usedPoints.Count; j++)
            {
                var usedPoint = usedPoints[j];

                // A point lying exactly on the level counts as a crossing at its own X. The
                // segment checks below use strict comparisons, so a segment ending on such a point
                // adds nothing more and the hit is not counted twice.
                if (usedPoint.Y == cursor.Value)
                {
                    Logger.WriteCalculationLog(
                        String.Format("The data point ({0}, {1}) falls exactly on the Y cursor position({2})", usedPoint.X,
                                      usedPoint.Y, cursor.Value), AnalysisLoggerLevel.Summary);
                    crossingPoints.Add(usedPoint.X);
                    continue;
                }
                if (firstCrossing != -1) continue;

                // A segment counts only when its two ends lie strictly on opposite sides of the
                // level. The last point has no following point, so the j bound skips it.
                if (j < usedPoints.Count - 1 &&
                    (usedPoint.Y < cursor.Value && usedPoints[j + 1].Y > cursor.Value ||
                     usedPoint.Y > cursor.Value && usedPoints[j + 1].Y < cursor.Value))
                {
                    var pointa = usedPoints[j];
                    var pointb = usedPoints[j + 1];
                    // Line-through-two-points interpolation. For (1,2) and (3,6) with cursor 4, m
                    // = 2, b = 0 and res = (4 - 0) / 2 = 2.
                    var m = (pointb.Y - pointa.Y)/(pointb.X - pointa.X);
                    var b = pointa.Y - (m*pointa.X);
                    var res = (cursor.Value - b)/m;
                    crossingPoints.Add(res);
                    continue;
                }
            }

            if (!crossingPoints.Any())
            {
                Logger.WriteCalculationLog(
                    String.Format("The cursor Y = {0} is out of the range of the data points.", cursor.Value),
                    AnalysisLoggerLevel.Detailed);
                AddDescription(position, String.Format("Plot does not cross y = [[{0}]]", FormatValueAsDefault(cursor.Value)));
                AddDataToAnalysisControl(allDataPoints, dataPoints, unusedDataPoints, null, position, zSeriesNum);
                return null;
            }


            // With a single crossing there is no distance to measure. Instead of the result lines,
            // a horizontal line at the cursor level is drawn across the full X range of all
            // points.
            if (crossingPoints.Count == 1)
            {
                Logger.WriteCalculationLog(String.Format("The cursor Y = {0} is only crossed once.",FormatValueAsDefault(cursor.Value)),AnalysisLoggerLevel.Detailed);
                AddDescription(position, String.Format("The cursor Y = {0} is only crossed once.", FormatValueAsDefault(cursor.Value)));
                var pts = new List<DataPoint>{new DataPoint(0,allDataPoints.Min(x=>x.X), cursor.Value),new DataPoint(1, allDataPoints.Max(x=>x.X), cursor.Value)};
                var posId = GetPositionById(position, LayoutDetails.Width);
                AddLine(pts, position, PointType.Vertex, posId);
                AddDataToAnalysisControl(allDataPoints, dataPoints, unusedDataPoints, null, position, zSeriesNum);
                return null;
            }

            // Only the first two crossings are used and any later ones are ignored. For crossings
            // at X = 2 and X = 7 the result is 5. It is negative when the second crossing lies at
            // a lower X.
            var difference = crossingPoints[1] - crossingPoints[0];

            Logger.WriteCalculationLog(
                String.Format("Plot crosses y = {0} at X1 = {1} and X2 = {2}, difference = {3}", cursor.Value,
                              crossingPoints[0], crossingPoints[1], difference), AnalysisLoggerLevel.Detailed);
            AddDescription(position,
                           String.Format("Plot crosses y = {0} at X1 = {1} and X2 = {2}, difference = {3}",
                                         FormatValueAsDefault(cursor.Value), 
                                         FormatValueAsInputMatxix(crossingPoints[0]), FormatValueAsInputMatxix(crossingPoints[1]),
                                         FormatValueAsOutputMatxix(difference)));

            AddDataToAnalysisControl(allDataPoints, dataPoints, unusedDataPoints,
                                     new List<DataPoint>
                                         {
                                             new DataPoint(0, crossingPoints[0], cursor.Value),
                                             new DataPoint(0, crossingPoints[1], cursor.Value)
                                         }, position, zSeriesNum);
            return difference;
        }

        /// <summary>
        /// Turns the Cursor expression into an absolute Y level according to CursorType. Returns
        /// null when the expression fails, and also for DependantLast when there are no used,
        /// unflagged points.
        /// </summary>
        private double? CalculateCursor(List<DataPoint> dataPoints, DataPoint firstMeasuredPoint, string position)
        {
            var evaluator = GetEvaluator();
            double cursor;
            // EvaluateSafe signals failure by returning a non-empty string, and in that case the
            // out value is not used.
            if (!String.IsNullOrEmpty(EvaluatorHelper.EvaluateSafe(evaluator,ReductionSettings.Cursor as string,out cursor)))
            {
                WriteToErrorAndCalculationLog(String.Format("Unable to evaluate Cursor expression for {0} position.", position), position);
                return null;
            }

            var settings = ReductionSettings as MatrixTransformAnalysisTransformsTransformSettingsXYReductionXBetweenY;
            // A missing CursorType or Relative uses the evaluated value directly as the level,
            // with no offset.
            if (!settings.CursorTypeSpecified ||
                (settings.CursorTypeSpecified && settings.CursorType == MatrixTransformAnalysisTransformsTransformSettingsXYReductionXBetweenYCursorType.Relative))
            {
                return cursor;
            }
            if (settings.CursorType == MatrixTransformAnalysisTransformsTransformSettingsXYReductionXBetweenYCursorType.DependantLast)
            {
                if (!dataPoints.Any()) return null;
                Logger.WriteCalculationLog(String.Format("Cursor = {0}, Offset = {1}, Y = {2}", cursor, dataPoints.Last().Y, (cursor + dataPoints.Last().Y)), AnalysisLoggerLevel.Summary);
                // The offset is the Y of the last used, unflagged point. With cursor 2 and that Y
                // at 5, the level is 7.
                return cursor + dataPoints.Last().Y;
            }
            // The offset here is the Y of the first point in the full list, whether or not that
            // point is used or flagged. With cursor 2 and a first Y of 3, the level is 5.
            if (settings.CursorType == MatrixTransformAnalysisTransformsTransformSettingsXYReductionXBetweenYCursorType.DependantFirst)
            {
                Logger.WriteCalculationLog(String.Format("Cursor = {0}, Offset = {1}, Y = {2}", cursor, firstMeasuredPoint.Y, (cursor + firstMeasuredPoint.Y)), AnalysisLoggerLevel.Summary);
                return cursor + firstMeasuredPoint.Y;
            }

            // Any other CursorType value falls back to the raw evaluated cursor.
            return cursor;
        }

        /// <summary>
        /// Fails when the settings are not the XBetweenY settings type, or when the Cursor
        /// expression is empty. A flagged calculation error is logged for the empty case.
        /// </summary>
        protected override bool ValidateTransformSettings()
        {
            if (!ValidateEvaluatorAndSettingsOfType<MatrixTransformAnalysisTransformsTransformSettingsXYReductionXBetweenY>()) return false;

            if (String.IsNullOrEmpty(ReductionSettings.Cursor))
            {
                WriteCalcErrorLogMatrixFlagged("Cursor settings required.");
                return false;
            }

            return true;
        }

        public override AnalysisControl CreateAnalysisControl(string id)
        {
            return GetAnalysisControl(id, "X Between Y", "Position");
        }

        /// <summary>
        /// usedPoints are drawn as Item and unusedPoints as Invalid. resPoint must be null or hold
        /// at least two points, because indexes 0 and 1 are read.
        /// </summary>
        private void AddDataToAnalysisControl(List<DataPoint> allDataPoints, List<DataPoint> usedPoints, List<DataPoint> unusedPoints,
                                              List<DataPoint> resPoint, string position, int zSeriesNum)
        {
            AddSeriesForPosition(usedPoints, position, PointType.Item, zSeriesNum);
            AddSeriesForPosition(unusedPoints, position, PointType.Invalid, zSeriesNum);
            if (resPoint != null)
            {
                // Each crossing gets a vertical line from the cursor level down to the lowest Y
                // among all points, plus a horizontal line joining the two crossings. The
                // annotation is anchored at the first crossing.
                var minY = allDataPoints.Min(x=>x.Y);
                var linept = new List<DataPoint> { new DataPoint(resPoint[0].Index, resPoint[0].X, resPoint[0].Y), new DataPoint(resPoint[0].Index, resPoint[0].X, minY) };
                var linept2 = new List<DataPoint> { new DataPoint(resPoint[1].Index, resPoint[1].X, resPoint[1].Y), new DataPoint(resPoint[1].Index, resPoint[1].X, minY) };
                var linept3 = new List<DataPoint> { new DataPoint(resPoint[0].Index, resPoint[0].X, resPoint[0].Y), new DataPoint(resPoint[1].Index, resPoint[1].X, resPoint[1].Y) };
                var posId = GetPositionById(position, LayoutDetails.Width);
                AddLine(linept, position, PointType.Vertex, posId);
                AddLine(linept2, position, PointType.Vertex, posId);
                AddLine(linept3, position, PointType.Vertex, posId);
                AddAnnotation(resPoint[0], position, String.Format("Difference for {0}", position), PointType.Vertex);
            }
            // The movable X axes at XMin and XMax are added on every path, including the failure
            // paths that pass a null resPoint.
            AddXMovableAxis(position, XMin, zSeriesNum, true);
            AddXMovableAxis(position, XMax, zSeriesNum, false);
        }

    }
}
