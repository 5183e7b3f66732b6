/*
 * Applies a single-variable expression to each used, unflagged point of one input, with y set to
 * the point's value. The result is written at the same X into the output matrix. Successful
 * results are logged and collected; if any exist, the used, unused and calculated points are
 * charted along with the XMin and XMax movable axes. The default expression "y" copies the input
 * values.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Transforms;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;

namespace NormeRex.Analysis.Core.Transforms.XYInputTransforms
{
    internal sealed class XYExpression : XYInputRangedPerPositionBase<TransformSettingsXYExpression>
    {
        private const string DefaultExpression = "y";

        /// <summary>
        /// Falls back to "y" when the setting is null or empty; this same text is evaluated, logged
        /// and listed in the settings.
        /// </summary>
        private string Expression => string.IsNullOrEmpty(TransformSettings.Expression) ? DefaultExpression : TransformSettings.Expression;

        public XYExpression(Transform transform, ITransformContext transformContext) : base(transform, transformContext)
        {
        }

        protected override void CalculatePosition(IMatrix<double> output, int zPositionIndex, IReadOnlyList<XYDataPoint> dataPointsAll)
        {
            var dataPoints = dataPointsAll.Where(point => point.IsUsed && !point.IsFlagged).ToArray();
            var dataPointsCalculated = new List<XYDataPoint>();
            foreach (var point in dataPoints)
            {
                // Each point gets an evaluator from GetEvaluator with only y set, and the
                // expression is evaluated in current-culture notation.
                var error = GetEvaluator().WithVar("y", point.Y).TryEvaluateInCurrentCulture(Expression, out double calculated);
                if (string.IsNullOrEmpty(error))
                {
                    // Treats point.Index as one-based, so a point with Index 3 updates output slot
                    // 2. Results are written unflagged because flagged inputs were filtered out
                    // above.
                    output.UpdatePointInKineticPosition(zPositionIndex, point.Index - 1, point.X, calculated, false);
                    dataPointsCalculated.Add(new XYDataPoint(point.Index, point.X, calculated, used: true));

                    CurrentLog.Write($"Input point {point.Index} with value y = {point.Y}, " +
                                     $"calculated '{Expression}' = {(string.IsNullOrEmpty(error) ? calculated : error)}");
                }
                else
                {
                    // On failure the output is not updated here for this point, and nothing is
                    // added to the calculated series.
                    CurrentLog.Write($"Input point value y = {point.Y}, expression {Expression} could not be evaluated. " +
                                     $"The point {point.Index} is flagged. {error}", CalculationLogLevel.Warning);
                }
            }

            CurrentLog.Write("Position calculated");
            // With no successful result, no chart data is added for this position, not even the
            // input series.
            if (dataPointsCalculated.Count <= 0)
                return;

            var dataNotUsed = dataPointsAll.Where(point => !point.IsUsed).ToList();
            var dataUsed = dataPointsAll.Where(point => point.IsUsed).ToList();

            var positionId = LayoutDetails.GetPositionId(zPositionIndex);
            AddDataToAnalysisControl(dataUsed, dataPointsCalculated, dataNotUsed, positionId, zPositionIndex);
        }

        protected override IEnumerable<string> EnumerateTransformSettings()
        {
            foreach (var setting in base.EnumerateTransformSettings())
            {
                yield return setting;
            }

            yield return "Expression: " + Expression;
        }

        public override AnalysisControl CreateAnalysisControl(string id)
        {
            return GetAnalysisControl(id, "Expression", "Position");
        }

        private void AddDataToAnalysisControl(List<XYDataPoint> data, List<XYDataPoint> calcPoints, List<XYDataPoint> dataNotUsed, string position, int zSeriesNum)
        {
            // Input series and annotations appear only when ChartIncludeInput is set; the
            // calculated series and the axes are added regardless.
            if (TransformSettings.ChartIncludeInput)
            {
                AddSeriesForPosition(data, position, PointType.Input, zSeriesNum, InputMatrix.ZIndex);
                AddAnnotation(data.FirstOrDefault(), position, "Input", PointType.Input);

                AddSeriesForPosition(dataNotUsed, position, PointType.Unused, zSeriesNum, InputMatrix.ZIndex);
                AddAnnotation(dataNotUsed.FirstOrDefault(), position, XYExpression.UnusedSeriesAnnotationName, PointType.Unused);
            }

            AddSeriesForPosition(calcPoints, position, PointType.Calculated, zSeriesNum, OutputMatrix.ZIndex);
            AddAnnotation(calcPoints.FirstOrDefault(), position, "Calculated", PointType.Calculated);

            AddXMovableAxis(position, XMin, zSeriesNum, true);
            AddXMovableAxis(position, XMax, zSeriesNum, false);
        }
    }
}
