/*
 * Decides whether a sample carries a custom flag label by checking the configured rules in order,
 * with x bound to either the raw input or the calculated result. The first rule whose condition
 * evaluates to 1 sets the label, with {x} replaced by the formatted value, and stops the search.
 * Rules whose condition fails to evaluate are logged and skipped.
 */
using System;
using System.Globalization;
using System.Linq;
using NormeRex.CurveFits.Data;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Expressions;
using NormeRex.PlugIns.CalculationLogging;

namespace NormeRex.Analysis.Transforms
{
	public class CustomFlagLabelsEvaluator : ICustomFlagLabelsEvaluator
	{
		private readonly IContextualEvaluator _evaluator;
		private readonly CurveFitFlags _curveFitFlags;
		private readonly MatrixNumericalFormatting _formatting;

		public CustomFlagLabelsEvaluator(
			IContextualEvaluator evaluator,
			CurveFitFlags curveFitFlags,
			MatrixNumericalFormatting formatting)
		{
			if (evaluator == null)
				throw new ArgumentNullException(nameof(evaluator));
			_evaluator = evaluator;
			_curveFitFlags = curveFitFlags;
			_formatting = formatting;
		}

		private IContextualEvaluator Evaluator { get { return _evaluator; }}
		private CurveFitFlags CurveFitFlags { get { return _curveFitFlags; }}
		private MatrixNumericalFormatting Formatting { get { return _formatting; } }

		public bool IsFlagged(double inputValue, PredictResult calculatedResult, ICalculationLoggerBase logger, out string label)
		{
			// The label stays null unless a rule matches.
			label = null;
			if (calculatedResult == null)
				throw new ArgumentNullException(nameof(calculatedResult));
			if(logger == null)
				throw new ArgumentNullException(nameof(logger));
			// With no flag configuration or an empty rule list, the method returns false without
			// writing any log entry.
			if (CurveFitFlags?.Flag?.Any() != true)
				return false;

			var customLabelsLogEntry = logger.Write("Evaluating custom flag label rules", CalculationLogLevel.Summary);
			var isFlagged = false;
			foreach (var rule in CurveFitFlags.Flag)
			{
				// Output rules are skipped when the calculation failed; every other rule
				// type is still evaluated.
				if (calculatedResult.Success || rule.Type != CurveFitFlagsFlagType.Output)
				{
					// Input rules test the raw signal; all other types test the calculated
					// result.
					var xValue = rule.Type == CurveFitFlagsFlagType.Input ? inputValue : calculatedResult.Result;
					double conditionResult;
					// The condition is evaluated in the current culture; any non-blank error text
					// means evaluation failed, and the next rule is tried.
					string errorMessage = Evaluator.WithVar("x", xValue).TryEvaluateInCurrentCulture(rule.Condition, out conditionResult);
					if (!string.IsNullOrWhiteSpace(errorMessage))
					{
						var logItem = customLabelsLogEntry.Write(
							"Cannot evaluate condition " + rule.Condition + " for custom flag label. Error: " + errorMessage,
							CalculationLogLevel.Error);
					}
					else if (!(Math.Abs(conditionResult - 1.0) > 1e-3))
					{
						var xLabel = DoubleFormatting.Format(xValue, Formatting, CultureInfo.CurrentCulture);
						isFlagged = true;
						// The value is formatted in the current culture, substituted into the
						// label, and the label is then converted to invariant form.
						label = ExpressionHelper.TranslateFromCurrentToInvariant(rule.Label.Replace("{x}", xLabel));
						break;
					}
				}
			}
			var logMessage = isFlagged
				? "Custom flag label rule was successfully evaluated. The sample is flagged."
				: "There was no matching custom flag label rules. The sample is not flagged.";
			var flagsEvaluatedLogEntry = customLabelsLogEntry.Write(
				logMessage + " Evaluation of custom flag label rules finished",
				CalculationLogLevel.Summary);
			return isFlagged;
		}
	}
}
