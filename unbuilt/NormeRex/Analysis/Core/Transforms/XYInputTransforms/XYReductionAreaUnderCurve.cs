/*
 * Reduces each position to one number: either the sum of trapezoid areas between consecutive used
 * points, or the plain sum of their Y values. When no method is specified, trapezia is used. The
 * result is logged, shown on the analysis control with its points, and returned to the reduction
 * base class, which writes it to the output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.Analysis.Transforms;

namespace NormeRex.Analysis.Core.Transforms.XYInputTransforms
{
    internal sealed class XYReductionAreaUnderCurve
        : XYReductionBase<TransformSettingsXYReductionAreaUnderCurve>
    {
        private AreaUnderCurveMethod Method => TransformSettings.MethodSpecified ? TransformSettings.Method : AreaUnderCurveMethod.Trapezia;

        public XYReductionAreaUnderCurve(Transform transform, ITransformContext transformContext) : base(transform, transformContext)
        {
        }

        protected override double? CalculatePosition(DataPoints dataPoints, string position)
        {
            int positionIndex = GetPositionById(position);

            // Only used, unflagged points enter the calculation. The plot also shows the flagged
            // ones, through `UsedPointsWithFlagged`.
            double value = CalcArea(dataPoints.UsedPoints, Method);
            CurrentLog.Write($"Area Under Curve = {value}.", CalculationLogLevel.Info);
            AddDataToAnalysisControl(dataPoints.UsedPointsWithFlagged, dataPoints.UnusedPoints, value, position, positionIndex);

            return value;
        }

        private double CalcArea(IReadOnlyList<XYDataPoint> usedPoints, AreaUnderCurveMethod method)
        {
            switch (method)
            {
                case AreaUnderCurveMethod.Trapezia:
                    // Each index i pairs point i-1 with point i. `Math.Max` keeps the range count
                    // from going negative when the list is empty, so zero or one point sums to 0.
                    // For example, (0,2), (1,4), (3,4) gives areas 3 and 8, for a total of 11.
                    // Points are taken in list order and are not sorted.
                    return Enumerable.Range(1, Math.Max(usedPoints.Count - 1, 0)).Sum(i => Trapezia(usedPoints[i - 1], usedPoints[i]));
                case AreaUnderCurveMethod.YValuesTotal:
                    return usedPoints.Sum(x => x.Y);
                default:
                    // Any other method value gives an area of 0.
                    return 0;
            }
        }

        protected override IEnumerable<string> EnumerateTransformSettings()
        {
            foreach (string setting in base.EnumerateTransformSettings())
            {
                yield return setting;
            }

            yield return $"Method: {Method}";
        }

        private void AddDataToAnalysisControl(IReadOnlyList<XYDataPoint> usedPoints,
            IReadOnlyList<XYDataPoint> unusedPoints, double? resPoint, string position, int zSeriesNum)
        {
            AddSeriesForPosition(usedPoints, position, PointType.Input, zSeriesNum, InputMatrix.ZIndex);
            AddSeriesForPosition(unusedPoints, position, PointType.OutlierNotUsed, zSeriesNum, InputMatrix.ZIndex);

            if (resPoint.HasValue)
            {
                // The formatted value is embedded in double square brackets after the method
                // description.
                AddDescription(position, GetDescriptionBase() + " is [[" + FormatValueAsOutputMatrix(resPoint.Value) + "]]");
            }

            AddXMovableAxis(position, XMin, zSeriesNum, true);
            AddXMovableAxis(position, XMax, zSeriesNum, false);
        }

        public override AnalysisControl CreateAnalysisControl(string id)
        {
            return GetAnalysisControl(id, GetDescriptionBase(), "Position");
        }

        private string GetDescriptionBase()
        {
            return "Sum of " + (Method == AreaUnderCurveMethod.Trapezia ? "trapezia areas" : "Y values");
        }

        internal static double Trapezia(XYDataPoint a, XYDataPoint b)
        {
            // The area is signed: if b.X is less than a.X, the trapezoid area is negative.
            return (b.X - a.X) * (a.Y + b.Y) * .5;
        }
    }
}
