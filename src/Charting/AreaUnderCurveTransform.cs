/*
 * Reduces each position's XY points to one area value, either by summing the trapezoid areas
 * between neighbouring points or by summing their Y values. The base reduction class hands
 * CalculateArea a partitioned point set. CalculateArea computes the area from the unflagged used
 * points only, then adds the position's chart series and result text. When no method is set,
 * trapezia is used.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Transforms;
using NormeRex.Data;
using NormeRex.Data.Layout;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;

// ReSharper disable once CheckNamespace
namespace Charting
{
    internal sealed class AreaUnderCurveTransform : XYReductionTransform2<MatrixTransformAnalysisTransformsTransformSettingsXYReductionAreaUnderCurve>
    {
        public AreaUnderCurveTransform(Transform transformDetails, ITransformContext transformContext) : base(transformDetails, transformContext) {}

        #region Execute XYDataPoints Transform for a given Position
        private AreaUnderCurveMethod Method => TransformSettings.MethodSpecified ? TransformSettings.Method : AreaUnderCurveMethod.Trapezia;

        protected override double? CalculateArea(DataPointPartition xyDataPoints, string positionId)
        {
            int positionIndex = GetPositionNumber(positionId);
            // Only points that are used and not flagged enter the area; flagged used points are
            // still charted below.
            double rangeFitted = CalcAreaUnderCurve(xyDataPoints.UnflaggedPoints, Method);
            ICalculationLoggerBase innerLog = CurrentLog.Write($"Area Under Curve = {rangeFitted}.");
            LogCalibrationWriteText(xyDataPoints.UsedPoints, xyDataPoints.UnusedPoints, rangeFitted, positionId, positionIndex);
            return rangeFitted;
        }

        private double CalcAreaUnderCurve(IReadOnlyList<XYDataPoint> xyDataPoints, AreaUnderCurveMethod method)
        {
            switch (method)
            {
                case AreaUnderCurveMethod.Trapezia:
                    // Each term pairs a point with the one before it, so one point gives 0.
                    // Example: (0,1),(2,3),(3,3) gives 2*4/2 + 1*6/2 = 7.
                    return Enumerable.Range(1, xyDataPoints.Count - 1).Sum(_ => TrapezoidArea(xyDataPoints[_ - 1], xyDataPoints[_]));
                case AreaUnderCurveMethod.Sum:
                    // With the same example points, this mode gives 1+3+3 = 7 and ignores X
                    // entirely.
                    return xyDataPoints.Sum(_ => _.Y);       //  Only the (previous smoothed) Y values.
            }
            // Any method value not handled above yields an area of 0.
            return 0;
        }

        /// <summary>
        /// The width is signed, so points whose X decreases contribute negative area; for example
        /// (2,1) then (0,3) gives -4.
        /// </summary>
        internal static double TrapezoidArea(XYDataPoint xyFirst, XYDataPoint xySecond) =>
            ((xySecond.X - xyFirst.X) * (xyFirst.Y + xySecond.Y)) / 2;       //  1/2 * (X1 - X0)(Y0 + Y1)
        #endregion

        #region AppDataBase, Layout, Transform, OutputMatrix and Log functions
        private void LogCalibrationWriteText(
                IReadOnlyList<XYDataPoint> rangeAllDataPoints, IReadOnlyList<XYDataPoint> rangeUnusedDataPoints, double? result, string positionId, int sampleIndex)
        {
            // UsedPoints includes flagged used points, so these show as candidates even though the
            // area excluded them.
            AddFlaggableSeries(rangeAllDataPoints, positionId, PointType.Candidate, sampleIndex, InputMatrix.ZIndex);
            AddFlaggableSeries(rangeUnusedDataPoints, positionId, PointType.Rejected, sampleIndex, InputMatrix.ZIndex);

            if (result.HasValue)
                AddTextContent(positionId, $"{CalculationFunctionText} is [[{FormatValueAsOutputMatrix(result.Value)}]]");

            // The true/false argument tells the minimum X marker from the maximum X marker for the
            // same position.
            AddExtremeSeries(positionId, XMin, sampleIndex, true);
            AddExtremeSeries(positionId, XMax, sampleIndex, false);
        }

        protected override IEnumerable<string> EnumerateTransformSettings()
        {
            foreach (string settingItem in base.EnumerateTransformSettings())
                yield return settingItem;
            // The method is appended after the base settings, so it appears last in the listing.
            yield return $"Method: {Method}";
        }

        public override AnalysisControl CreateAnalysisControl(string id) => 
            BuildAnalysisControl(id, CalculationFunctionText, "Position", true);

        /// <summary>
        /// The same text labels the analysis control and prefixes the result line written for each
        /// position.
        /// </summary>
        private string CalculationFunctionText => $@"Sum of {(Method == AreaUnderCurveMethod.Trapezia ? @"trapezia areas" : @"Y values")}";
        #endregion
    }
}
