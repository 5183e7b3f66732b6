/*
 * Combines two input matrices point by point using an expression in x and y. Here x is the first
 * input's y value and y is the second input's y value. The constructor picks a calculator once: a
 * few common forms get a direct lambda, and any other text goes through the plug-in evaluator. The
 * base class drives each position and calls CalculatePosition. That method writes results into the
 * output matrix, flags failed points, logs each step and feeds the used, unused and calculated
 * series to the chart.
 */
using NormeRex.Analysis.Transforms;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace NormeRex.Analysis.Core.Transforms.XYInputTransforms
{
    /// <summary>
    /// The settings type supplies Expression and ChartIncludeInput; per-position iteration, logging
    /// and flag unification come from the base class.
    /// </summary>
    internal sealed class XYDualExpression : XYDualInputRangedPerPositionBase<TransformSettingsXYDualExpression>
    {
        /// <summary>
        /// returns an error message (or null on success) and the calculated value as an 'out' parameter
        /// </summary>
        private delegate string Calculator(double x, double y, out double result);

        private const string DefaultExpression = "x-y";
            
        /// <summary>
        /// Built once in the constructor, so the expression text is matched or expanded only once
        /// and then reused for every point of every position.
        /// </summary>
        private Calculator CalculatorFunc { get; }

        /// <summary>
        /// A null or empty setting falls back to "x-y", which also matches the first standard case
        /// in ResolveAsStandardExpression.
        /// </summary>
        private string Expression => string.IsNullOrEmpty(TransformSettings.Expression) ? DefaultExpression : TransformSettings.Expression;

        public XYDualExpression(Transform transform, ITransformContext transformContext) : base(transform, transformContext)
        {
            CalculatorFunc = GetCalculator(Expression);
        }

        /// <summary>
        /// Returns the direct lambda when the expression is one of the standard forms; otherwise
        /// the text is translated from invariant to current-culture notation and expanded once, and
        /// each call sets x and y before evaluating the expanded form.
        /// </summary>
        private Calculator GetCalculator(string expression)
        {
            var standard = ResolveAsStandardExpression(expression);
            if (standard != null)
            {
                return standard;
            }

            // x and y must exist as variables before ExpandExpression runs; the lambda below sets
            // the real values with WithVar before each evaluation.
            var evaluator = GetEvaluator().WithVar("x", double.NaN).WithVar("y", double.NaN);
            var translated = ExpressionHelper.TranslateFromInvariantToCurrent(expression);
            PlugIns.Expressions.IExpandedExpression expandedExpression = evaluator.ExpandExpression(translated);
            return (double x, double y, out double r) => evaluator.WithVar("x", x).WithVar("y", y).Evaluate(expandedExpression, out r);
        }

        /// <summary>
        /// Pairs points by index only up to the shorter list's length, so with 10 first and 8
        /// second points only indices 0 to 7 are considered. A result is written at index i with
        /// the first input's X. It is marked flagged when either input point is flagged, and only
        /// unflagged results reach the chart series.
        /// </summary>
        protected override void CalculatePosition(IMatrix<double> output, int zPositionIndex, IReadOnlyList<XYDataPoint> dataPointsAllFirst, IReadOnlyList<XYDataPoint> dataPointsAllSecond)
        {
            var dataPointsCalculated = new List<XYDataPoint>();
            for (int i = 0; i < dataPointsAllFirst.Count && i < dataPointsAllSecond.Count; i++)
            {
                var point1 = dataPointsAllFirst[i];
                var point2 = dataPointsAllSecond[i];
                if (!point1.IsUsed || !point2.IsUsed)
                {
                    continue;
                }

                // x receives point1.Y and y receives point2.Y; the second input's X values are not
                // read.
                string error = CalculatorFunc(point1.Y, point2.Y, out double calculated);

                if (string.IsNullOrEmpty(error))
                {
                    bool isFlagged = point1.IsFlagged || point2.IsFlagged || !point1.IsUsed || !point2.IsUsed;
                    output.UpdatePointInKineticPosition(zPositionIndex, i, point1.X, calculated, isFlagged);
                    if (!isFlagged)
                    {
                        dataPointsCalculated.Add(new XYDataPoint(i, point1.X, calculated, used: true));
                    }

                    CurrentLog.Write($"Input '{InputMatrices[0].Name}' point {i + 1} with value y = {point1.Y}, " +
                                     $"Input '{InputMatrices[1].Name}' point {i + 1} with value y = {point2.Y}, " +
                                     $"calculated '{Expression}' = {(string.IsNullOrEmpty(error) ? calculated : error)}");
                }
                else
                {
                    // A failed calculation, such as a zero divisor in "x/y", flags only this
                    // output point and logs a warning; the remaining points of the position are
                    // still calculated.
                    output.FlagKineticPoint(zPositionIndex, i);
                    CurrentLog.Write($"Point {i + 1} is flagged. {error}", CalculationLogLevel.Warning);
                }
            }

            CurrentLog.Write("Position calculated");
            // Position ids are built from a one-based number, so index 0 maps to the id of
            // position 1.
            var positionId = LayoutDetails.GetPositionId((uint)zPositionIndex + 1);
            // The last argument selects which input matrix supplies the series name and Z index.
            AddInputDataToAnalysisControl(dataPointsAllFirst, positionId, zPositionIndex, 0);
            AddInputDataToAnalysisControl(dataPointsAllSecond, positionId, zPositionIndex, 1);
            AddCalculatedAndMovableAxisToAnalysisControl(dataPointsCalculated, positionId, zPositionIndex);
        }

        /// <summary>
        /// Whitespace is removed and the text lowercased before matching, so " X / Y " becomes
        /// "x/y" and takes the division case. Unmatched text returns null, and GetCalculator then
        /// falls back to the general evaluator.
        /// </summary>
        private Calculator ResolveAsStandardExpression(string expression)
        {
            Func<double, double, double> operation;
            switch (Regex.Replace(expression, @"\s", "").ToLowerInvariant())
            {
                case DefaultExpression:
                    operation = (x, y) => x - y;
                    break;
                case "x/y":
                    // double.Epsilon is the smallest positive double, so this test holds only for
                    // a zero divisor; the message quotes the expression as written in the
                    // settings.
                    operation = (x, y) => { if (Math.Abs(y) < double.Epsilon) throw new Exception($"Divide by zero error in '{expression}'."); return x / y; };
                    break;
                case "y-x":
                    operation = (x, y) => y - x;
                    break;
                case "y/x":
                    // As with x/y, any |x| below double.Epsilon, including zero, throws and the
                    // point is flagged.
                    operation = (x, y) => { if (Math.Abs(x) < double.Epsilon) throw new Exception($"Divide by zero error in '{expression}'."); return y / x; };
                    break;
                // Commutative forms accept either operand order.
                case "x*y":
                case "y*x":
                    operation = (x, y) => x * y;
                    break;
                case "x+y":
                case "y+x":
                    operation = (x, y) => x + y;
                    break;
                default: operation = null; break;
            }
            // Wraps the operation so that any exception becomes the returned message with NaN as
            // the result, keeping the Calculator contract that null means success.
            return operation == null ? null : (Calculator)((double x, double y, out double result) =>
                                                            {
                                                                try
                                                                {
                                                                    result = operation(x, y);
                                                                    return null;
                                                                }
                                                                catch (Exception e)
                                                                {
                                                                    result = double.NaN;
                                                                    return e.Message;
                                                                }
                                                            });
        }

        protected override IEnumerable<string> EnumerateTransformSettings()
        {
            foreach (var setting in base.EnumerateTransformSettings())
            {
                yield return setting;
            }

            // Lists the effective expression, which is the default when the setting is empty,
            // after the base settings.
            yield return "Expression: " + Expression;
        }

        public override AnalysisControl CreateAnalysisControl(string id)
        {
            return GetAnalysisControl(id, "Dual Expression", "Position");
        }

        private void AddInputDataToAnalysisControl(IReadOnlyList<XYDataPoint> data, string position, int zSeriesNum, int zMatrixIndex)
        {
            // With input charting off, neither used nor unused input points are charted.
            if (!TransformSettings.ChartIncludeInput)
                return;

            // Used and unused points go to separate series, and each series is annotated on its
            // first point with the input matrix name.
            var dataUsed = data.Where(point => point.IsUsed).ToList();
            var dataNotUsed = data.Where(point => !point.IsUsed).ToList();

            AddSeriesForPosition(dataUsed, position, PointType.Input, zSeriesNum, InputMatrices[zMatrixIndex].ZIndex);
            AddAnnotation(dataUsed.FirstOrDefault(), position, "Input(" + InputMatrices[zMatrixIndex].Name + ")", PointType.Input);

            AddSeriesForPosition(dataNotUsed, position, PointType.Unused, zSeriesNum, InputMatrices[zMatrixIndex].ZIndex);
            AddAnnotation(dataNotUsed.FirstOrDefault(), position, XYDualExpression.UnusedSeriesAnnotationName + "(" + InputMatrices[zMatrixIndex].Name + ")", PointType.Unused);
        }

        private void AddCalculatedAndMovableAxisToAnalysisControl(List<XYDataPoint> calcPoints, string position, int zSeriesNum)
        {
            // The calculated series is added only when at least one unflagged result exists, but
            // the XMin and XMax movable axes are always added.
            if (calcPoints.Count > 0)
            {
                AddSeriesForPosition(calcPoints, position, PointType.Calculated, zSeriesNum, OutputMatrix.ZIndex);
                AddAnnotation(calcPoints.FirstOrDefault(), position, "Calculated", PointType.Calculated);
            }
            AddXMovableAxis(position, XMin, zSeriesNum, true);
            AddXMovableAxis(position, XMax, zSeriesNum, false);
        }
    }
}
