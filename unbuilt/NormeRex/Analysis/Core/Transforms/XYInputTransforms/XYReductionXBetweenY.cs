/*
 * Measures the X distance between the first two places where an XY series meets a Y cursor level.
 * CalculatePosition evaluates the cursor formula, with an optional offset from a starting Y, and
 * collects X values in point order. Points lying exactly on the level add their own X, and
 * neighbours straddling it add an interpolated X. The method returns the second value minus the
 * first. With none or only one value it returns null, still drawing the series plus a description
 * and guides. CursorType is assigned only in ValidateTransformSettings, and CalculateCursor and
 * the settings listing read it from there.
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
    internal sealed class XYReductionXBetweenY : XYReductionBase<TransformSettingsXYReductionXBetweenY> {
        /// <summary>
        /// Chooses whether the evaluated cursor is used as-is or offset by a starting Y.
        /// </summary>
        private TransformSettingsXYReductionXBetweenYCursorType CursorType { get; set; }
        
        public XYReductionXBetweenY(Transform transform, ITransformContext transformContext) : base(transform, transformContext) { }

        /// <summary>
        /// Returns null when the cursor fails or the plot meets it fewer than twice. Otherwise it
        /// returns the signed X difference between the first two meetings.
        /// </summary>
        protected override double? CalculatePosition(DataPoints dataPoints, string position) {
            double? cursor = CalculateCursor(dataPoints.UsedPoints, dataPoints.AllDataPoints.First());
            int zSeriesNum = GetPositionById(position);

            // The data series are still drawn, so the plot shows without a result.
            if (!cursor.HasValue) {
                AddDataToAnalysisControl(dataPoints.AllDataPoints, dataPoints.UsedPointsWithFlagged, dataPoints.UnusedPoints, null, position, zSeriesNum);
                AddDescription(position, "Unable to evaluate Cursor([[" + TransformSettings.Cursor + "]]) expression for "+position+" position.");
                return null;
            }

            int firstAbove = -1;
            // Filled in scan order, so the entries follow point order rather than ascending X.
            List<double> x2Values = new List<double>();

            // Each point exactly on the cursor adds its X. Each neighbouring pair lying strictly
            // on both sides adds an interpolated X. Example: (0,0),(1,4),(2,4),(3,0) with cursor 2
            // yields 0.5 and then 2.5. A point such as (1,2) between (0,0) and (2,4) adds only its
            // own X, because neither neighbouring pair strictly straddles 2.
            for (int i = 0; i < dataPoints.UsedPoints.Count; i++) {
                XYDataPoint dataPoint = dataPoints.UsedPoints[i];
                if (dataPoint.Y == cursor.Value) {
                    CurrentLog.Write($"The data point ({dataPoint.X}, {dataPoint.Y}) falls exactly on the Y cursor position({cursor.Value})", CalculationLogLevel.Info);
                    x2Values.Add(dataPoint.X);
                } else if (firstAbove == -1 && i < dataPoints.UsedPoints.Count - 1) {
                    if (dataPoint.Y < cursor.Value && dataPoints.UsedPoints[i + 1].Y > cursor.Value || dataPoint.Y > cursor.Value && dataPoints.UsedPoints[i + 1].Y < cursor.Value) {
                        var firstPoint = dataPoints.UsedPoints[i];
                        var secondPoint = dataPoints.UsedPoints[i + 1];

                        // Solves y = a*x + b for x at the cursor. Example: (2,4) and (3,0) with
                        // cursor 2 give a = -4, b = 12 and x = 2.5.
                        var a = (secondPoint.Y - firstPoint.Y) / (secondPoint.X - firstPoint.X);
                        var b = firstPoint.Y - a * firstPoint.X;
                        var x = (cursor.Value - b) / a;
                        
                        x2Values.Add(x);
                    }
                }
            }

            // No point reaches the cursor, so there is nothing to measure.
            if (!x2Values.Any()) {
                CurrentLog.Write($"The cursor Y {cursor.Value} is out of the range of the data points.", CalculationLogLevel.Error);
                AddDescription(position, "Plot does not cross y = [[" + FormatValueAsDefault(cursor.Value, "") + "]]");
                AddDataToAnalysisControl(dataPoints.AllDataPoints, dataPoints.UsedPointsWithFlagged, dataPoints.UnusedPoints, null, position, zSeriesNum);
                return null;
            }

            // With a single meeting there is no distance to measure. A horizontal annotation line
            // at the cursor, spanning the X range of all points, shows the level instead.
            if (x2Values.Count == 1) {
                CurrentLog.Write("The cursor Y = " + FormatValueAsDefault(cursor.Value, "") + " is only crossed once.", CalculationLogLevel.Info);
                AddDescription(position, "The cursor Y = " + FormatValueAsDefault(cursor.Value, "") + " is only crossed once.");
                var annotationPoints = new List<XYDataPoint>{new XYDataPoint(0, dataPoints.AllDataPoints.Min(x=>x.X), cursor.Value, true, false),
                                            new XYDataPoint(1, dataPoints.AllDataPoints.Max(x=>x.X), cursor.Value, true, false)};
                
                int zSeriesNum2 = GetPositionById(position);
                AddLine(annotationPoints, position, PointType.Annotation, zSeriesNum2);
                
                AddDataToAnalysisControl(dataPoints.AllDataPoints, dataPoints.UsedPointsWithFlagged, dataPoints.UnusedPoints, null, position, zSeriesNum);
                return null;
            }

            // Only the first two entries are used. The earlier example gives 2.5 - 0.5 = 2. The
            // result is negative when the second meeting has the smaller X.
            double difference = x2Values[1] - x2Values[0];

            CurrentLog.Write($"Plot crosses y = {cursor.Value} at X1 = {x2Values[0]} and X2 = {x2Values[1]}, difference = {difference}", CalculationLogLevel.Info);
            AddDescription(position, "Plot crosses y = " + FormatValueAsDefault(cursor.Value, YAxisUnits) +
                                     " at X1 = " + FormatValueAsInputMatrix(x2Values[0], XAxisUnits) +
                                     " and X2 = " + FormatValueAsInputMatrix(x2Values[1], XAxisUnits) +
                                     ", difference = " + FormatValueAsOutputMatrix(difference, XAxisUnits, null));

            // Passes both meeting points, at the cursor height, so the span can be drawn.
            AddDataToAnalysisControl(dataPoints.AllDataPoints, dataPoints.UsedPointsWithFlagged, dataPoints.UnusedPoints,
                new List<XYDataPoint>{new XYDataPoint(0, x2Values[0], cursor.Value, true, false),
                        new XYDataPoint(0, x2Values[1], cursor.Value, true, false)}, position, zSeriesNum);
            
            return difference;
        }

        /// <summary>
        /// Evaluates the formula in the current culture and returns null after logging any
        /// evaluator message. Relative modes add the Y of the first of all points or of the first
        /// used point. Example: formula 1 with a starting Y of 3 gives a cursor of 4.
        /// </summary>
        private double? CalculateCursor(IReadOnlyList<XYDataPoint> dataPoints, XYDataPoint firstMeasuredPoint) {
            var cursorFormula = TransformSettings.Cursor;
            
            string exceptionMessage = GetEvaluator().TryEvaluateInCurrentCulture(cursorFormula, out double cursor);
 
            if (!string.IsNullOrEmpty(exceptionMessage)) {
                CurrentLog.Write("Unable to evaluate Cursor expression " + cursorFormula + ". " + exceptionMessage, CalculationLogLevel.Error);
                return null;
            }

            switch (CursorType) {
                case TransformSettingsXYReductionXBetweenYCursorType.RelativeFromFirstMeasured:
                    CurrentLog.Write($"Cursor = {cursor}, Offset = {firstMeasuredPoint.Y}, Y = {cursor + firstMeasuredPoint.Y}",CalculationLogLevel.Info);
                    return cursor + firstMeasuredPoint.Y;
                case TransformSettingsXYReductionXBetweenYCursorType.RelativeFromFirstInRange:
                    CurrentLog.Write($"Cursor = {cursor}, Offset = {dataPoints.First().Y}, Y = {cursor + dataPoints.First().Y}",CalculationLogLevel.Info);
                    return cursor + dataPoints.First().Y;
                default:
                    return cursor;
            }
        }


        /// <summary>
        /// A null or empty cursor formula fails validation. Otherwise the cursor mode is stored,
        /// defaulting to Absolute when it is unspecified.
        /// </summary>
        protected override bool ValidateTransformSettings(out string errorMessage) {
            errorMessage = null;
            if (string.IsNullOrEmpty(TransformSettings.Cursor)) {
                errorMessage = "Cursor settings required";
                return false;
            }

            CursorType = GetCursorType();

            return true;
        }

        private TransformSettingsXYReductionXBetweenYCursorType GetCursorType() {
            return TransformSettings.CursorTypeSpecified ? TransformSettings.CursorType : TransformSettingsXYReductionXBetweenYCursorType.Absolute;
        }

        /// <summary>
        /// When resPoint is non-null, it needs at least two entries. Each entry gets a vertical
        /// line down to the lowest Y of all points, a line joins the two, and the difference
        /// annotation is placed at the first.
        /// </summary>
        private void AddDataToAnalysisControl(IReadOnlyList<XYDataPoint> allDataPoints, IReadOnlyList<XYDataPoint> usedPoints, IReadOnlyList<XYDataPoint> unusedPoints, 
                                              IReadOnlyList<XYDataPoint> resPoint, string position, int zSeriesNum) {
            
            AddSeriesForPosition(usedPoints, position, PointType.Data, zSeriesNum, InputMatrix.ZIndex);
            AddSeriesForPosition(unusedPoints, position, PointType.FlaggedData, zSeriesNum, InputMatrix.ZIndex);
            if (resPoint != null) {
                // The lowest Y over all points, flagged and unused included, sets how far down the
                // vertical guides reach.
                double cMin = allDataPoints.Min(x => x.Y);
                var pointAbove = new List<XYDataPoint>{new XYDataPoint(resPoint[0].Index, resPoint[0].X, resPoint[0].Y, true, false),
                                    new XYDataPoint(resPoint[0].Index, resPoint[0].X, cMin, true, false)};
                var pointUnder = new List<XYDataPoint>{new XYDataPoint(resPoint[1].Index, resPoint[1].X, resPoint[1].Y, true, false),
                                    new XYDataPoint(resPoint[1].Index, resPoint[1].X, cMin, true, false)};
                var linePoints = new List<XYDataPoint>{new XYDataPoint(resPoint[0].Index, resPoint[0].X, resPoint[0].Y, true, false),
                                    new XYDataPoint(resPoint[1].Index, resPoint[1].X, resPoint[1].Y, true, false)};
              
                int zSeriesNum2 = GetPositionById(position);
                AddLine(pointAbove, position, PointType.Annotation, zSeriesNum2);
                AddLine(pointUnder, position, PointType.Annotation, zSeriesNum2);
                AddLine(linePoints, position, PointType.Annotation, zSeriesNum2);
                AddAnnotation(resPoint[0], position, "Difference for "+position, PointType.Annotation);
            }
            
            AddXMovableAxis(position, XMin, zSeriesNum, true);
            AddXMovableAxis(position, XMax, zSeriesNum, false);
            
        }

        public override NormeRex.Data.Xml.AnalysisControl CreateAnalysisControl(string id) {
            return GetAnalysisControl(id, "X Between Y", "Position", true);
        }

        /// <summary>
        /// Yields the base settings first, then the cursor formula and mode name.
        /// </summary>
        protected override IEnumerable<string> EnumerateTransformSettings() {
            IEnumerator<string> enumerator = base.EnumerateTransformSettings().GetEnumerator();
            while (enumerator.MoveNext()) {
                yield return enumerator.Current;
            }

            yield return "Cursor: " + FormatSettingStringValue(TransformSettings.Cursor);
            yield return "Cursor Type: " + GetCursorTypeName();
        }

        /// <summary>
        /// The two relative modes get spaced display names, and any other value prints its enum
        /// name.
        /// </summary>
        private string GetCursorTypeName() {
            switch (CursorType) {
                case TransformSettingsXYReductionXBetweenYCursorType.RelativeFromFirstMeasured:
                    return "Relative From First Measured";
                case TransformSettingsXYReductionXBetweenYCursorType.RelativeFromFirstInRange:
                    return "Relative From First In Range";
                default:
                    return CursorType.ToString();
            }
        }
    }
}
