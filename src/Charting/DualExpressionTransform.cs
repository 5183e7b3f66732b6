/*
 * Builds, for each position, a curve from two inputs by combining their Y values point by point
 * with an expression in x and y. It writes each result into the output matrix and adds chart
 * series for display. The constructor turns the settings expression into a delegate once. A few
 * simple forms get a direct lambda, and any other expression runs through the plug-in evaluator
 * with x and y bound on each call. ApplyCalculatedPoint pairs points by index and flags any point
 * whose evaluation returns an error message. It logs each step, then charts the inputs, the
 * calculated points and the X extremes.
 */
using NormeRex.Analysis.Transforms;
using NormeRex.Data;
using NormeRex.Data.Layout;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Expressions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Charting
{
    internal sealed class DualExpressionTransform : XYPositionTransformBase<TransformSettingsXYDualExpression>
    {
        private const string DefaultExpression = "x-y";
        /// <summary>
        /// Built in the constructor from Expression and reused for every point, so changes to the
        /// settings expression made after construction are not picked up.
        /// </summary>
        private readonly EvaluatorDelegate _calculatorFunc;

        private EvaluatorDelegate CalculatorFunc => _calculatorFunc;

        /// <summary>
        /// A null or empty setting falls back to "x-y", both for evaluation and for the log and
        /// settings text.
        /// </summary>
        private string Expression => string.IsNullOrEmpty(TransformSettings.Expression) ? DefaultExpression : TransformSettings.Expression;

        public DualExpressionTransform(Transform transform, ITransformContext context)
            : base(transform, context)
        {
            _calculatorFunc = CreateExpression(Expression);
        }

        /// <summary>
        /// A null or empty return means success with result set; a non-empty string is an error
        /// message and the point gets flagged.
        /// </summary>
        private delegate string EvaluatorDelegate(double x, double y, out double result);

        private EvaluatorDelegate CreateExpression(string expression)
        {
            var calculatorFunc = CreateKnownCalculatorDelegate(expression);

            // NOTE: Returns a delegate which provides implementation of the expression
            // that is faster and returns more meaningful/readable error messages than
            // simply returning the 'calculator' delegate.
            if (calculatorFunc != null)
            {
                return calculatorFunc;
            }

            // x and y are declared with NaN placeholders so the expression can be expanded once
            // here; the real values are bound on each call.
            var evaluator = GetEvaluator().WithVar("x", double.NaN, false).WithVar("y", double.NaN, false);
            // The stored expression is converted from its invariant form to the current culture's
            // form before expansion.
            expression = ExpressionHelper.TranslateFromInvariantToCurrent(expression);
            var expandedExpression = evaluator.ExpandExpression(expression);
            return (double x, double y, out double result) =>
                evaluator.WithVar("x", x, false).WithVar("y", y, false).Evaluate(expandedExpression, out result);
        }

        private EvaluatorDelegate CreateKnownCalculatorDelegate(string expression)
        {
            Func<double, double, double> calculatorFunc;
            // Whitespace is stripped and case lowered, so "X - Y" matches the fast "x-y" case,
            // while something like "2*x" reaches default and returns null.
            var unformattedExpression = Regex.Replace(expression, @"\s", "").ToLowerInvariant();
            switch (unformattedExpression)
            {
                case "x-y":
                    calculatorFunc = (x, y) => x - y;
                    break;
                case "x/y":
                    calculatorFunc = (x, y) =>
                    {
                        // A zero divisor is reported as a flagged point, as in y/x.
                        if (Math.Abs(y) < double.Epsilon)
                        {
                            throw new Exception($"Divide by zero error in '{expression}'.");
                        }
                        return x / y;
                    };
                    break;
                case "y-x":
                    calculatorFunc = (x, y) => y - x;
                    break;
                case "y/x":
                    calculatorFunc = (x, y) =>
                    {
                        if (Math.Abs(x) < double.Epsilon)
                        {
                            throw new Exception($"Divide by zero error in '{expression}'.");
                        }
                        return y / x;
                    };
                    break;
                case "x*y":
                case "y*x":
                    calculatorFunc = (x, y) => x * y;
                    break;
                case "x+y":
                case "y+x":
                    calculatorFunc = (x, y) => x + y;
                    break;
                default:
                    return null;
            }

            // Turns exceptions from the lambda into the error-string contract, setting result to
            // NaN so the out parameter is always assigned.
            return (double x, double y, out double result) =>
            {
                try
                {
                    result = calculatorFunc(x, y);
                    return null;
                }
                catch (Exception ex)
                {
                    result = double.NaN;
                    return ex.Message;
                }
            };
        }

        protected override void ApplyCalculatedPoint(IMatrix<double> output, int index, IReadOnlyList<XYDataPoint> selectedPoints, IReadOnlyList<XYDataPoint> calculatedPoints)
        {
            var calculatedFitPoints = new List<XYDataPoint>();
            // Stops at the shorter list, so extra points in the longer input are ignored. A pair
            // where either point is unused is skipped entirely: it is neither written nor flagged.
            for (int pointIndex = 0; pointIndex < selectedPoints.Count && pointIndex < calculatedPoints.Count; ++pointIndex)
            {
                var dataPoint = selectedPoints[pointIndex];
                var dataPoint2 = calculatedPoints[pointIndex];
                if (!dataPoint.IsUsed || !dataPoint2.IsUsed)
                {
                    continue;
                }

                // x is the first input's Y and y is the second input's Y; the output keeps the
                // first input's X. For example, with "y/x", Y values 4 and 2 give 0.5.
                var calculatedValue = CalculatorFunc(dataPoint.Y, dataPoint2.Y, out var value);
                if (string.IsNullOrEmpty(calculatedValue))
                {
                    // A point flagged in either input is still written but marked as excluded from
                    // the fit, and it stays out of the calculated series.
                    var isFitExcludedPoint = dataPoint.IsFlagged || dataPoint2.IsFlagged || !dataPoint.IsUsed || !dataPoint2.IsUsed;
                    output.UpdatePointInKineticPosition(index, pointIndex, dataPoint.X, value, isFitExcludedPoint);
                    if (!isFitExcludedPoint)
                    {
                        calculatedFitPoints.Add(new XYDataPoint(pointIndex, dataPoint.X, value, true, false));
                    }
                    CurrentLog
                        .Write($"Input '{InputMatrices[0].Name}' point {pointIndex + 1} with value y = {dataPoint.Y}, " +
                               $"Input '{InputMatrices[1].Name}' point {pointIndex + 1} with value y = {dataPoint2.Y}, " +
                               $"calculated '{Expression}' = {(string.IsNullOrEmpty(calculatedValue) ? value : calculatedValue)}",
                               CalculationLogLevel.Detailed);
                }
                else
                {
                    // An evaluation error flags the output point instead of writing a value.
                    output.FlagKineticPoint(index, pointIndex);
                    CurrentLog.Write($"Point {pointIndex + 1} is flagged. {calculatedValue}", CalculationLogLevel.Detailed);
                }
            }
            CurrentLog.Write($"Position calculated", CalculationLogLevel.Detailed);

            // Position ids are 1-based, so column 0 maps to position 1.
            var positionId = LayoutDetails.GetPositionId((uint)(index + 1));
            AddChartForResults(selectedPoints, positionId, index, 0);
            // The last argument selects which input matrix supplies the series name and Z index: 0
            // for the first, 1 for the second.
            AddChartForResults(calculatedPoints, positionId, index, 1);
            AddChartForCalculatedSpline(calculatedFitPoints, positionId, index);
        }

        protected override IEnumerable<string> EnumerateTransformSettings()
        {
            foreach (var settings in base.EnumerateTransformSettings())
            {
                yield return settings;
            }

            // Appends the effective expression to the base settings, so the default shows when the
            // setting is empty.
            yield return $"Expression: {Expression}";
        }

        public override AnalysisControl CreateAnalysisControl(string id)
        {
            return BuildAnalysisControl(id, "Dual Expression", "Position", true);
        }

        private void AddChartForResults(IReadOnlyList<XYDataPoint> points, string positionId, int column, int parentInputMatrixZIndex)
        {
            // Input series are charted only when ChartIncludeInput is set.
            if (!TransformSettings.ChartIncludeInput)
            {
                return;
            }

            // Used points form the Primary series and unused ones the Excluded series. Each
            // annotation is anchored at the first point of its list.
            var pointsA = points.Where(p => p.IsUsed).ToList();
            var pointsB = points.Where(p => !p.IsUsed).ToList();
            AddFlaggableSeries(pointsA, positionId, PointType.Primary, column, InputMatrices[parentInputMatrixZIndex].ZIndex);
            AddAnnotation(pointsA.FirstOrDefault(), positionId, "Input(" + InputMatrices[parentInputMatrixZIndex].Name + ")", PointType.Primary);

            AddFlaggableSeries(pointsB, positionId, PointType.Excluded, column, InputMatrices[parentInputMatrixZIndex].ZIndex);
            AddAnnotation(pointsB.FirstOrDefault(), positionId, XYReductionTransform<TransformSettingsXYDualExpression>.excludedLabel + "(" + InputMatrices[parentInputMatrixZIndex].Name + ")", PointType.Excluded);
        }

        private void AddChartForCalculatedSpline(List<XYDataPoint> calculatedFitPoints, string positionId, int column)
        {
            // The calculated series and its label are added only when at least one point passed.
            // The XMin and XMax extreme series are added every time.
            if (calculatedFitPoints.Count > 0)
            {
                AddFlaggableSeries(calculatedFitPoints, positionId, PointType.Secondary, column, OutputMatrix.ZIndex);
                AddAnnotation(calculatedFitPoints.FirstOrDefault(), positionId, "Calculated", PointType.Secondary);
            }
            AddExtremeSeries(positionId, XMin, column, true);
            AddExtremeSeries(positionId, XMax, column, false);
        }
    }
}
