/*
 * Reduces each position's XY data to one number taken from the extreme used point, the one with
 * the largest or smallest Y, reported by its X or its Y. ValidateTransformSettings resolves the
 * peak kind and the result choice into properties. CalculatePosition, GetPeakPoint and
 * GetReductionPeak read those properties, so validation has to run first. Once computed, the
 * result is logged and the data, peak annotation, description and XMin/XMax axes are added to the
 * analysis control for that position.
 */
using NormeRex.Analysis.Transforms;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace NormeRex.Analysis.Core.Transforms.XYInputTransforms
{
    internal sealed class XYReductionPeak : XYReductionBase<TransformSettingsXYReductionPeak>
    {
        private ReductionPeaks ReductionPeaks { get; set; }
        private TransformSettingsXYReductionPeakResult ReductionPeakResult { get; set; }

        public XYReductionPeak(Transform transform, ITransformContext transformContext) : base(transform, transformContext)
        {
        }

        /// <summary>
        /// Only used points are searched. The result is a plain double, so this override never
        /// returns null.
        /// </summary>
        protected override double? CalculatePosition(DataPoints dataPoints, string position)
        {
            var seriesNum = GetPositionById(position);
            var peakPoint = GetPeakPoint(dataPoints);
            var result = GetReductionPeak(peakPoint);
            CurrentLog.Write($"Peak Point ({ReductionPeaks}) found at ({peakPoint.X}, {peakPoint.Y}) result = {result}.", CalculationLogLevel.NoError);
            AddDataToAnalysisControl(dataPoints, position, seriesNum, peakPoint, result);
            return result;
        }

        private XYDataPoint GetPeakPoint(DataPoints dataPoints)
        {
            return ReductionPeaks == ReductionPeaks.Maxima
                    ? GetMaxPoint(dataPoints.UsedPoints)
                    : GetMinPoint(dataPoints.UsedPoints);
        }

        /// <summary>
        /// A linear scan that keeps the first index of the largest Y, because the comparison is
        /// strict: Y values 3, 7, 7, 2 give the point at index 1. Index 0 is read even for an empty
        /// list, so at least one point is expected.
        /// </summary>
        private XYDataPoint GetMaxPoint(System.Collections.Generic.IReadOnlyList<XYDataPoint> dataPoints)
        {
            var indentOfMaxPoint = 0;

            for (var i = 0; i < dataPoints.Count; i++)
            {
                if (dataPoints[i].Y > dataPoints[indentOfMaxPoint].Y)
                {
                    indentOfMaxPoint = i;
                }
            }

            return dataPoints[indentOfMaxPoint];
        }

        /// <summary>
        /// Mirrors GetMaxPoint with the comparison reversed: Y values 3, 1, 1, 4 give the point at
        /// index 1.
        /// </summary>
        private XYDataPoint GetMinPoint(System.Collections.Generic.IReadOnlyList<XYDataPoint> dataPoints)
        {
            var indentOfMinPoint = 0;

            for (var i = 0; i < dataPoints.Count; i++)
            {
                if (dataPoints[i].Y < dataPoints[indentOfMinPoint].Y)
                {
                    indentOfMinPoint = i;
                }
            }

            return dataPoints[indentOfMinPoint];
        }

        /// <summary>
        /// Peak yields Y, and any other choice yields X. For a peak at (2.5, 40) the result is 40
        /// or 2.5.
        /// </summary>
        private double GetReductionPeak(XYDataPoint peakPoint)
        {
            return ReductionPeakResult == TransformSettingsXYReductionPeakResult.Peak
                    ? peakPoint.Y
                    : peakPoint.X;
        }

        protected override bool ValidateTransformSettings(out string errorMessage)
        {
            errorMessage = null;

            ReductionPeaks = GetReductionPeaks();
            ReductionPeakResult = GetReductionPeakResult();

            return true;
        }

        private ReductionPeaks GetReductionPeaks()
        {
            // An absent Peak setting means Maxima.
            return !TransformSettings.PeakSpecified
                ? ReductionPeaks.Maxima
                : TransformSettings.Peak;
        }

        private TransformSettingsXYReductionPeakResult GetReductionPeakResult()
        {
            // An absent Result setting means Position, so by default the peak's X is reported.
            return !TransformSettings.ResultSpecified
                ? TransformSettingsXYReductionPeakResult.Position
                : TransformSettings.Result;
        }

        private void AddDataToAnalysisControl(DataPoints dataPoints, string position, int seriesNum, XYDataPoint peakPoint, double result)
        {
            // Used points, flagged ones included, are drawn normally and unused points as
            // unselected, both at the input matrix's Z index.
            AddSeriesForPosition(dataPoints.UsedPointsWithFlagged, position, PointType.Normal, seriesNum, InputMatrix.ZIndex);
            AddSeriesForPosition(dataPoints.UnusedPoints, position, PointType.Unselected, seriesNum, InputMatrix.ZIndex);
            AddAnnotation(peakPoint, position, $"Peak ({peakPoint.X},{peakPoint.Y})", PointType.Point);

            var peakType = ReductionPeaks == ReductionPeaks.Maxima ? "Maximum" : "Minimum";
            // Position reports in X-axis units and Peak in Y-axis units. The coordinate separator
            // comes from the invariant culture.
            var resultUnits = ReductionPeakResult == TransformSettingsXYReductionPeakResult.Position ? XAxisUnits : YAxisUnits;
            AddDescription(position, peakType + " point is (" + FormatValueAsDefault(peakPoint.X, XAxisUnits) + CsvFormatter.DetermineListSeparator(System.Globalization.CultureInfo.InvariantCulture) + " " + FormatValueAsInputMatrix(peakPoint.Y, YAxisUnits) + "), result is " + FormatValueAsOutputMatrix(result, resultUnits));

            AddXMovableAxis(position, XMin, seriesNum, true);
            AddXMovableAxis(position, XMax, seriesNum, false);
        }

        public override AnalysisControl CreateAnalysisControl(string id)
        {
            return GetAnalysisControl(id, $"Peak ({ReductionPeaks})", "Position", true);
        }

        protected override System.Collections.Generic.IEnumerable<string> EnumerateTransformSettings()
        {
            foreach (var setting in base.EnumerateTransformSettings())
            {
                yield return setting;
            }

            // Listed after the base settings, showing the values as resolved by validation.
            yield return $"Peak: {ReductionPeaks}";
            yield return $"Result: {ReductionPeakResult}";
        }
    }
}
