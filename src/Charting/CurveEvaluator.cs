/*
 * Evaluates one curve evaluation expression against named variables. A Parameter evaluation keeps
 * the raw expression value. Any other type passes the value through the curve fit to get the other
 * coordinate. Successful values are written back into the caller's variables dictionary under the
 * evaluation's name, so later evaluations using the same dictionary can refer to them. When the
 * fit succeeds and Plot is set, it builds a named point, sets SourceDescription, and asks a
 * freshly built LogAxisValidator whether the series shows an arrow. Progress and errors go to a
 * child logger created at the start of each evaluation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Core.Helpers;
using NormeRex.CurveFits.Data;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Expressions;
using NormeRex.PlugIns.Saam;

namespace Charting
{
    /// <summary>
    /// Adds required axis-type settings to the base processor's context, bounds and logger; these
    /// settings are used only to build the point validator.
    /// </summary>
    class CurveEvaluator : CurveOverlayProcessorBase
    {
        readonly IChartAxisTypeSettings axisTypeSettings;
        /// <summary>
        /// Set by SetDescription just before a validator is built; stays null until the first
        /// plotted point.
        /// </summary>
        string sourceDescription;

        public CurveEvaluator(IExpressionSettingsHost generatorContextBase, IChartAxisTypeSettings axisTypeSettings, AxisBounds chartBounds, ICalculationLoggerBase logger) : base(generatorContextBase, chartBounds, logger)
        {
            if (axisTypeSettings == null)
            {
                throw new ArgumentNullException("axisTypeSettings");
            }

            this.axisTypeSettings = axisTypeSettings;
        }

        IChartAxisTypeSettings AxisTypeSettings
        {
            get
            {
                return axisTypeSettings;
            }
        }

        string SourceDescription
        {
            get
            {
                return sourceDescription;
            }

            set
            {
                sourceDescription = value;
            }
        }

        /// <summary>
        /// Builds a new validator on each call from the axis settings, the shared chart bounds and
        /// the context's SaamService, and passes it the current SourceDescription, so
        /// SetDescription has to run first.
        /// </summary>
        LogAxisValidator CreateCurveDataGenerator()
        {
            LogAxisValidator curveImageBoundsGenerator = new LogAxisValidator(AxisTypeSettings, ChartBounds, GeneratorContext.SaamService);

            curveImageBoundsGenerator.SetSourceDescription(SourceDescription);

            return curveImageBoundsGenerator;
        }

        public EvaluationSeries EvaluateCurve(CurveEvaluation curveEvaluation, Dictionary<string, double> variables, CurveSeriesBuilder curveDetails)
        {
            // All messages for this evaluation are written under this child logger rather than the
            // root logger.
            ICalculationLoggerBase calcLoggerExpr = Logger.Write("Evaluation of '" + curveEvaluation.Name + "' started", CalculationLogLevel.Detailed);

            IContextualEvaluator evaluator = GeneratorContextBase.GetEvaluator().ForAllContainers();
            // Each dictionary entry is layered onto the evaluator with WithVar, so values stored
            // by earlier evaluations in the same dictionary are visible to this expression.
            evaluator = variables.Aggregate(evaluator, (ev, vv) => ev.WithVar(vv.Key, vv.Value, false));
            string evalMessage;
            double result;
            // A null or empty message means success; any other text is the error, and the result
            // is then never passed to the curve fit.
            evalMessage = evaluator.TryEvaluateInCurrentCulture(curveEvaluation.Expression, out result);

            // Parameter evaluations store the raw expression value and never consult the curve fit or
            // produce a point.
            if (curveEvaluation.Type == CurveEvaluationType.Parameter)
            {
                SetReferenceValue(variables, curveEvaluation, evalMessage, result, calcLoggerExpr);

                return new EvaluationSeries(curveEvaluation, curveDetails.CurveElement.Name, null, ChartBounds, result, curveDetails.Color, evalMessage, false);
            }

            // For CalcX the expression supplies y and the curve gives x; any other type supplies
            // x and the curve gives y.
            string descriptionYOrX = curveEvaluation.Type == CurveEvaluationType.CalcX ? "y" : "x";
            string descriptionOppositeYOrX = descriptionYOrX == "y" ? "x" : "y";

            if (string.IsNullOrEmpty(evalMessage))
            {
                ICalculationLoggerBase calcLoggerExprValue = calcLoggerExpr.Write(string.Format("{0} = {1} = {2}", descriptionYOrX, curveEvaluation.Expression, result), CalculationLogLevel.Detailed);
            }
            else
            {
                ICalculationLoggerBase calcLoggerExprValues = calcLoggerExpr.Write(descriptionYOrX + " = " + curveEvaluation.Expression + ": " + evalMessage, CalculationLogLevel.Detailed);
            }

            // Stays 0 when the expression or the fit fails, and that 0 is what the returned series
            // carries.
            double targetValue = 0;

            if (string.IsNullOrEmpty(evalMessage))
            {
                // Example: for a non-CalcX evaluation whose expression gives 2, CalculateY(2)
                // returns the curve's y at x = 2; for CalcX, CalculateX(2) returns the x where the
                // curve reaches y = 2.
                PredictResult targetValueResult = curveEvaluation.Type == CurveEvaluationType.CalcX ? curveDetails.TransformCurveFit.CalculateX(result) : curveDetails.TransformCurveFit.CalculateY(result);

                if (targetValueResult.Success)
                {
                    targetValue = targetValueResult.Result;
                }
                else
                {
                    // A fit failure is treated like an expression error from here on: nothing is
                    // stored under the name and no point is built.
                    evalMessage = targetValueResult.ErrorMessage;
                }
            }

            // The text shown for the target is either the error message or the value formatted in
            // the shared culture.
            string targetValueText = !string.IsNullOrEmpty(evalMessage) ? evalMessage : DoubleFormatting.Format(targetValue, CultureHolder.Culture);

            // Stores the fit result, not the expression value, and only if both the expression and
            // the fit succeeded.
            SetReferenceValue(variables, curveEvaluation, evalMessage, targetValue, calcLoggerExpr);

            if (string.IsNullOrEmpty(evalMessage))
            {
                // When Plot is false, a successful evaluation falls through to the completion log
                // and returns a series with no point.
                if (curveEvaluation.Plot)
                {
                    ICalculationLoggerBase calcLoggerExprEvalay = calcLoggerExpr.Write(string.Format("{0} at ({1} = {2}) = {3}",  descriptionOppositeYOrX, descriptionYOrX, result, targetValueText), CalculationLogLevel.Detailed);

                    string pointName = string.IsNullOrEmpty(curveEvaluation.Name) ? "Calculated point" : curveEvaluation.Name;
                    pointName = GetPointName(curveDetails, pointName);

                    // Points are always built as (x, y): for CalcX the computed value is x and
                    // the expression value is y, otherwise the order is reversed.
                    EvaluationPoint evaluationPoint = curveEvaluation.Type != CurveEvaluationType.CalcX ? new EvaluationPoint(result, targetValue, string.Format("{0} at ({1} = {2}) = {3}", descriptionOppositeYOrX, descriptionYOrX, result, targetValueText), pointName) : new EvaluationPoint(targetValue, result, string.Format("{0} at ({1} = {2}) = {3}", descriptionOppositeYOrX, descriptionYOrX, result, targetValueText), pointName);

                    SetDescription(curveDetails);

                    // The validator's answer decides only whether the series shows an arrow; the
                    // point is returned either way.
                    bool showArrow = CreateCurveDataGenerator().ValidatePoint(curveEvaluation, evaluationPoint);

                    // Returns early, so the "Evaluation completed" message is not logged for
                    // plotted points.
                    return new EvaluationSeries(curveEvaluation, curveDetails.CurveElement.Name, evaluationPoint, ChartBounds, targetValue, curveDetails.Color, evalMessage, showArrow);
                }
            }
            else
            {
                ICalculationLoggerBase calcLoggerError = calcLoggerExpr.Write(string.Format("{0} at ({1} = {2}): {3}", descriptionOppositeYOrX, descriptionYOrX, result, evalMessage), CalculationLogLevel.Detailed);
            }

            ICalculationLoggerBase calcLoggerComplete = calcLoggerExpr.Write("Evaluation completed", CalculationLogLevel.Detailed);

            // Reached on any error and on success without Plot; the series has no point and no
            // arrow.
            return new EvaluationSeries(curveEvaluation, curveDetails.CurveElement.Name, null, ChartBounds, targetValue, curveDetails.Color, evalMessage, false);
        }

        void SetDescription(CurveSeriesBuilder curveDetails)
        {
            string curveElementName = curveDetails.CurveElement.Name;
            // The one-based container index is converted here, whereas AppendContainerName takes
            // the raw index and subtracts 1 itself.
            string containerNameSuffix = GetContainerSuffix(curveDetails.UContainerIndex - 1);
            SourceDescription = curveElementName + " Curve Overlay" + containerNameSuffix;
        }

        /// <summary>
        /// Needs at least one container, and with exactly one the suffix is null, so the name comes
        /// back unchanged; GetCurveTransform can throw here for an out-of-range transform number.
        /// </summary>
        string GetPointName(CurveSeriesBuilder curveDetails, string name)
        {
            // The container suffix is added only when the curve's transform is specified and is
            // not of the StandardCurveFitFromLibrary class.
            if (GeneratorContext.GetContainers().Count > 0 && curveDetails.OriginalCurve.TransformNumSpecified && GetCurveTransform(curveDetails.OriginalCurve).ClassName != ClassName.StandardCurveFitFromLibrary)
            {
                return AppendContainerName(name, curveDetails.UContainerIndex);
            }

            return name;
        }

        /// <summary>
        /// Stores the value under the evaluation's name only when there is no error and the name is
        /// non-empty, overwriting any earlier value with that name; errors are logged at Detailed
        /// level only.
        /// </summary>
        void SetReferenceValue(Dictionary<string, double> variables, CurveEvaluation curveEvaluation, string evalMessage, double result, ICalculationLoggerBase calcLogger)
        {
            if (string.IsNullOrEmpty(evalMessage))
            {
                if (!string.IsNullOrEmpty(curveEvaluation.Name))
                {
                    // Add would throw for a name already present, so an existing entry is
                    // overwritten instead.
                    if (variables.ContainsKey(curveEvaluation.Name))
                    {
                        variables[curveEvaluation.Name] = result;
                    }
                    else
                    {
                        variables.Add(curveEvaluation.Name, result);
                    }
                }

                // Logs the value passed in, which for curve evaluations is the fit result rather
                // than the expression value.
                ICalculationLoggerBase calcLoggerVal = calcLogger.Write(string.Format("Expression '{0}' = {1}", curveEvaluation.Expression, result), CalculationLogLevel.Detailed);
            }
            else
            {
                ICalculationLoggerBase calcLoggerError = calcLogger.Write("Expression '" + curveEvaluation.Expression + "': " + evalMessage, CalculationLogLevel.Detailed);
            }
        }
    }
}
