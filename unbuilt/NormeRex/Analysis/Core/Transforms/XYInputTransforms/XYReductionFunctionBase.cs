/*
 * Reduces each position's XY data to a single number by applying a derived class's aggregate to
 * the Y values of the used points, then draws the outcome on the analysis chart. CalculatePosition
 * computes and logs the value and passes it to AddDataToAnalysisControl, which plots the points, a
 * horizontal line at the result and the XMin/XMax markers. Derived classes supply only
 * FunctionName and Calculator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Transforms;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace NormeRex.Analysis.Core.Transforms.XYInputTransforms
{
    internal abstract class XYReductionFunctionBase<T> : XYReductionBase<T> where T : XYRangedBase
    {
        protected XYReductionFunctionBase(Transform transform, ITransformContext transformContext) : base(transform, transformContext)
        {
        }

        /// <summary>
        /// Label shown in the log line, the chart description and annotation, the control title and
        /// the settings list.
        /// </summary>
        protected abstract String FunctionName { get; }

        /// <summary>
        /// Receives the Y values of the used points as an array and returns the reduced value.
        /// </summary>
        protected abstract Func<IEnumerable<Double>, Double> Calculator { get; }

        protected override Double? CalculatePosition(DataPoints dataPoints, String position)
        {
            var zSeriesId = GetPositionById(position);
            var result = Calculator(dataPoints.UsedPoints.Select(x => x.Y).ToArray());
            CurrentLog.Write(String.Format("{0} = {1}", FunctionName, result), CalculationLogLevel.Trace);
            // The chart plots UsedPointsWithFlagged, not UsedPoints, as the normal series, and
            // UnusedPoints as flagged.
            AddDataToAnalysisControl(dataPoints.UsedPointsWithFlagged, dataPoints.UnusedPoints, result, position, zSeriesId);
            return result;
        }

        private void AddDataToAnalysisControl(IReadOnlyList<XYDataPoint> usedPoints, IReadOnlyList<XYDataPoint> unusedPoints, Double? resPoint, String position,  int zSeriesNum)
        {   
            AddSeriesForPosition(usedPoints, position,  PointType.Normal, zSeriesNum, InputMatrix.ZIndex);
            AddSeriesForPosition(unusedPoints, position,  PointType.Flagged, zSeriesNum, InputMatrix.ZIndex);

            if (resPoint.HasValue)
            {
                AddDescription(position, FunctionName + " is " + FormatValueAsOutputMatrix(resPoint.Value, YAxisUnits));

                // The result is drawn as a horizontal line from the lowest to the highest X of the
                // plotted used points. For X values 3, 1 and 7 and a result of 5, it runs from (1,
                // 5) to (7, 5), and the annotation sits at the left end.
                var sorted = usedPoints.OrderBy(x => x.X).ToList();

                var minMaxPointsSorted = new[] { sorted.First(), sorted.Last() };
                var line = new List<XYDataPoint>
                               {
                                   new XYDataPoint(minMaxPointsSorted[0].Index, minMaxPointsSorted[0].X, resPoint.Value, true, false),
                                   new XYDataPoint(minMaxPointsSorted[1].Index, minMaxPointsSorted[1].X, resPoint.Value, true, false)
                               };
                AddLine(
                   line,
                   position, PointType.Custom1, zSeriesNum);

                AddAnnotation(new XYDataPoint(minMaxPointsSorted[0].Index, minMaxPointsSorted[0].X, resPoint.Value, true, false), position,
                       FunctionName, PointType.Custom1);
            }

            // The true/false flag tells the XMin marker apart from the XMax marker.
            AddXMovableAxis(position, XMin, zSeriesNum, true);
            AddXMovableAxis(position, XMax, zSeriesNum, false);
        }

        public override AnalysisControl CreateAnalysisControl(String id)
        {
            return GetAnalysisControl(id, FunctionName, "Position", true);
        }

        protected override IEnumerable<String> EnumerateTransformSettings()
        {
            foreach (var setting in base.EnumerateTransformSettings())
                yield return setting;

            // Appended after the base settings, so the function name is the last entry.
            yield return String.Format("Function: {0}", FunctionName);
        }
    }
}
