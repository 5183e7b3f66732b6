/*
 * Decides whether a curve-fit input lies beyond a configured limit and, if so, replaces the output
 * with a label. The limit expression comes from the label's own Limit, else from a per-fit-method
 * table, else from a default; it is then evaluated and compared with the input. Subclasses supply
 * the range name, the condition table, the default and the comparison. The resulting text or
 * number is logged alongside the input and the limit.
 */
namespace App.Concentrations
{
    using System;
    using System.Collections.Generic;
    using NormeRex.Data.Xml;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.CalculationLogging;
    using NormeRex.PlugIns.Expressions;
    using NormeRex.PlugIns.Fitting;

    internal abstract class CurveFitLabelResolverBase
    {
        /// <summary>
        /// Returned in place of an expression label that fails to evaluate, so the caller still
        /// receives a text result.
        /// </summary>
        private const string EvaluateFailLabel = "{Invalid Label Expression}";

        private readonly IContextualEvaluator evaluator;
        private readonly ITransformCurveFit transformCurveFit;

        /// <summary>
        /// Both dependencies are checked here, so the other members use them without null checks.
        /// </summary>
        protected CurveFitLabelResolverBase(IContextualEvaluator evaluator, ITransformCurveFit transformCurveFit)
        {
            this.evaluator = evaluator ?? throw new ArgumentNullException(nameof(evaluator));
            this.transformCurveFit = transformCurveFit ?? throw new ArgumentNullException(nameof(transformCurveFit));
        }

        protected abstract string RangeName { get; }

        protected abstract IReadOnlyDictionary<FitMethod, string> KnownLimitConditions { get; }

        protected abstract string DefaultLimitCondition { get; }

        private IContextualEvaluator Evaluator => this.evaluator;

        private ITransformCurveFit TransformCurveFit => this.transformCurveFit;

        /// <summary>
        /// The base never compares values itself, so the direction of the test and whether equality
        /// counts as out of range belong to the subclass.
        /// </summary>
        protected abstract bool IsOutOfRange(double inputValue, double limitConditionValue);
        
        /// <summary>
        /// Returns true only when a label was applied; on every false path the output stays null.
        /// If the limit cannot be evaluated, the method throws instead of returning false.
        /// </summary>
        public bool TryApplyLabel(double inputValue, CurveFitOutOfRangeLabel curveFitOutOfRangeLabel, ICalculationLoggerBase logger, out EvaluationResult outOfRangeOutput)
        {
            outOfRangeOutput = null;

            // Early exit if the label isn't defined.
            if (curveFitOutOfRangeLabel == null || !curveFitOutOfRangeLabel.Enabled || string.IsNullOrEmpty(curveFitOutOfRangeLabel.Result))
                return false;

            // Get the appropriate condition value, and evaluate it.
            string conditionString = this.GetLimitCondition(curveFitOutOfRangeLabel);
            // This is null only if a subclass's default or table entry is null, which makes the
            // label inapplicable.
            if (conditionString == null)
                return false;
            double conditionValue = this.EvaluateLabelCondition(conditionString, logger);

            // Early exit if we are not beyond the limit.
            if (!this.IsOutOfRange(inputValue, conditionValue))
                return false;

            // Evaluate the label, then log and return result.
            outOfRangeOutput = this.EvaluateLabel(curveFitOutOfRangeLabel, logger);
            // Logging needs both the evaluated condition and the final output, so it runs last.
            this.LogOutOfRangeResult(inputValue, conditionString, logger, outOfRangeOutput, conditionValue);
            return true;
        }

        private void LogOutOfRangeResult(double inputValue, string conditionString, ICalculationLoggerBase logger, EvaluationResult outOfRangeOutput, double conditionValue)
        {
            var result = outOfRangeOutput.IsNumericResult ?
                string.Format("Out of range result '{0}' applied as output", outOfRangeOutput.NumericResult) :
                string.Format("Out of range label '{0}' applied", outOfRangeOutput.NumericResult);
            logger.Write($"Input value = {inputValue}. {RangeName} range limit {conditionString} = {conditionValue}. {result}", CalculationLogLevel.Detailed);
        }
        
        /// <summary>
        /// Priority order: an explicit Limit wins. Otherwise the table entry for the fit method
        /// that was used applies. For example, with an empty Limit and a fit method missing from
        /// the table, DefaultLimitCondition is returned.
        /// </summary>
        private string GetLimitCondition(CurveFitOutOfRangeLabel curveFitOutOfRangeLabel)
        {
            // Check if there's a defined name for the limit condition, e.g. TopRefError, otherwise revert to hard-coded values
            if (!string.IsNullOrEmpty(curveFitOutOfRangeLabel.Limit))
                return curveFitOutOfRangeLabel.Limit;

            // Otherwise, we can return any known conditions, or the hard-coded default.
            var usedFitMethod = this.TransformCurveFit.FitInfo.UsedFitMethod;
            // UsedFitMethod is nullable. When no fit method is recorded, the default condition is
            // used.
            if (usedFitMethod == null || !KnownLimitConditions.ContainsKey(usedFitMethod.Value))
                return DefaultLimitCondition;
            return KnownLimitConditions[usedFitMethod.Value];
        }

        private double EvaluateLabelCondition(string conditionString, ICalculationLoggerBase logger)
        {
            // An empty or whitespace error string signals success; anything else is the
            // evaluator's error message.
            string error = this.Evaluator.TryEvaluateInCurrentCulture(conditionString, out double evaluationResult);
            if (string.IsNullOrWhiteSpace(error))
                return evaluationResult;
            string msg = $"Cannot evaluate out of range limit '{conditionString}'. Error: {error}";
            logger.Write(msg, CalculationLogLevel.Error);
            // The message is written at Error level before throwing, so the log names the failing
            // expression.
            throw new InvalidConfigurationException(msg);
        }

        private EvaluationResult EvaluateLabel(CurveFitOutOfRangeLabel curveFitOutOfRangeLabel, ICalculationLoggerBase logger)
        {
            // Plain labels skip the evaluator and return Result as text.
            if (!curveFitOutOfRangeLabel.EvaluateAsExpression)
                return EvaluationResult.FromText(curveFitOutOfRangeLabel.Result);

            string error = this.Evaluator.TryEvaluateInCurrentCulture(curveFitOutOfRangeLabel.Result, out double evaluationResult);
            if (string.IsNullOrWhiteSpace(error))
                return EvaluationResult.FromNumber(evaluationResult);
            // Unlike a bad limit, a bad label expression does not throw. It logs the error and
            // yields the placeholder text, so TryApplyLabel still returns true.
            logger.Write(error, CalculationLogLevel.Error);
            return EvaluationResult.FromText(EvaluateFailLabel);
        }
    }
}
