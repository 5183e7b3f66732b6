/*
 * Builds per-position sample entries from the first point of a matrix position as a double,
 * treating missing or flagged data as invalid. It evaluates each sample report label rule's
 * condition through a contextual evaluator, with the cell value bound to x and each x.<name>
 * reference in the condition bound to a measurement of that name. Evaluation failures are logged
 * and count as no match. Display text and flagged fallback content both use the same numeric
 * formatting and culture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NormeRex.Analysis.CellEvaluation;
using NormeRex.Data;
using NormeRex.Data.Helpers;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using CultureDefaults = Charting.CultureHolder;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Expressions;

namespace CellFormatters
{
    /// <summary>
    /// A base type for cell formatters, which work on <see cref="double"/> values of single positions
    /// and evaluate sample report label rules against them.
    /// </summary>
    internal abstract class SampleLabelEvaluatorBase : CellFormatterBase<double>
    {
        protected SampleLabelEvaluatorBase(ICellEvaluatorContext cellEvaluatorContext, IMatrixFacade evaluatedMatrix, int reportRowIndex)
            : base(cellEvaluatorContext, evaluatedMatrix, reportRowIndex)
        {
        }

        protected override bool UsesPositionIndices => true;

        protected override SampleEntry<double> CreateSampleContext(SampleInfo sampleInfo, IMatrix evaluatedMatrix, int position)
        {
            // Only the first point of the position is read; any later points are ignored.
            IPosition pos = evaluatedMatrix![position];

            bool posHasValue = pos.HasPoints && pos[0].HasValue;
            // The entry is unavailable when there is no value, or when the position or its first
            // point is flagged, even though a value may still have been read.
            bool posIsNotAvaiable = !posHasValue || pos.IsFlagged || pos[0]!.IsFlagged;
            // NaN stands in for a missing value, so later formatting can tell it apart from real
            // numbers.
            double value = posHasValue ? PointHelpers.GetValue<double>(pos[0]!) : double.NaN;

            return new SampleEntry<double>(sampleInfo, new[] { position }, value, !posIsNotAvaiable);
        }

        protected override bool MatchesRuleCondition(SampleEntry<double> calculationValue, SampleReportLabelRule rule)
        {
            // A condition wholly enclosed in double quotes skips evaluation and falls through to
            // false.
            Match match = Regex.Match(rule.Condition, @"^""(?<Condition>.*?)""$");
            if (!match.Success && GetInitialContextualEvaluator(calculationValue, rule, out IContextualEvaluator? contextualEvaluator))
            {
                string? error = contextualEvaluator!.TryEvaluateInCurrentCulture(rule.Condition, out double result);

                // an empty 'error' signals we successfully obtained a value
                if (string.IsNullOrWhiteSpace(error))
                {
                    // Any positive result counts as a match; zero, negative and NaN results do
                    // not.
                    return result > 0;
                }

                // Only failures from evaluating the condition itself are logged here; variable
                // failures were already logged in AddSampleVariables.
                ICalculationLoggerBase? logger = Logger;
                logger?.Write(
                    FormattableString.Invariant(
                        $"Cannot evaluate '{Layout.SampleName(calculationValue.SampleInfo)}' sample report label '{rule.Label}' of '{Matrix.Name ?? Matrix.Id}' matrix: {error}"),
                    CalculationLogLevel.Error);
            }

            return false;
        }

        private bool GetInitialContextualEvaluator(SampleEntry<double> calculationValue, SampleReportLabelRule rule,
            out IContextualEvaluator? contextualEvaluator)
        {
            contextualEvaluator = GetContextualEvaluator();

            // The evaluator is scoped to a position only when the entry carries exactly one index;
            // none or several leave it unscoped.
            if (calculationValue.ZPositionIndices?.Count == 1)
            {
                contextualEvaluator = contextualEvaluator.ForPosition(calculationValue.ZPositionIndices.First());
            }

            // The last argument marks x as invalid when the entry itself is not valid.
            contextualEvaluator = contextualEvaluator.WithVar("x", calculationValue.Value, !calculationValue.IsValid);

            return AddSampleVariables(calculationValue.SampleInfo, rule, ref contextualEvaluator);
        }

        private bool AddSampleVariables(SampleInfo sampleInfo, SampleReportLabelRule rule, ref IContextualEvaluator? contextualEvaluator)
        {
            // Matches x.<name> only as a standalone token, so in "x.Mean > 2" the index is "Mean",
            // while "ax.Mean" or "x.Mean2b" are not split.
            foreach (Match variable in Regex.Matches(rule.Condition, @"(?<!\w)x\.(?<index>\w+)(?!\w)"))
            {
                string index = variable.Groups["index"].Value;
                // Without a positive position index the name is qualified by the sample name,
                // giving "SampleName.Mean"; otherwise it is looked up as "#Mean".
                string variableEvaluation = contextualEvaluator!.UPositionIndex <= 0
                    ? Layout.SampleName(sampleInfo) + "." + index
                    : "#" + index;

                string? error = contextualEvaluator.TryEvaluateInCurrentCulture(variableEvaluation, out double measurement);

                if (!string.IsNullOrEmpty(error))
                {
                    ICalculationLoggerBase? logger = Logger;
                    logger?.Write(
                        FormattableString.Invariant(
                            $"Cannot evaluate variable {variable.Value} for sample report label '{rule.Label}' of '{Matrix.Name ?? Matrix.Id}' matrix: {error}"),
                        CalculationLogLevel.Error);

                    // The first failing variable stops binding, so the rule condition is never
                    // evaluated.
                    return false;
                }

                string variableKey = "x." + index;
                // Each evaluator call returns a new evaluator, so it is reassigned through ref for
                // later variables and the caller.
                contextualEvaluator = contextualEvaluator.WithVar(variableKey, measurement, false);
            }

            return true;
        }

        protected override string ToDisplayValue(double value) => DoubleFormatting.Format(value, NumericalFormatting, CultureDefaults.Culture);

        protected override FormattedRepContent CreateFallbackContent(double value, IReadOnlyList<string> colors)
        {
            // Any color other than null or "Flagged" produces labelled content; all entries, nulls
            // included, are passed on. An empty list skips this branch.
            if (!colors.All(colorName => colorName == null || colorName.Equals("Flagged", StringComparison.InvariantCultureIgnoreCase)))
            {
                return FormattedRepContent.CreateFlaggedWithLabels(colors.ToArray());
            }

            if (!double.IsNaN(value))
            {
                return FormattedRepContent.CreateFlagged(DoubleFormatting.Format(value, NumericalFormatting, CultureDefaults.Culture));
            }

            // Reached only for NaN, where there is no number to show.
            return FormattedRepContent.CreateFlagged();
        }
    }
}
