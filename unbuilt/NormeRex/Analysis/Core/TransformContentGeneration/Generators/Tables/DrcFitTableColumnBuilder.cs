/*
 * Builds one fit-table column from a curve evaluation result. Failed results become error columns
 * that carry the error message. Successful results show the formatted calculated value. If the
 * evaluation defines sample report labels whose conditions hold for that value, the column shows
 * those labels instead and takes its colours, symbol and optional row highlight from the first
 * styled rule. Conditions are evaluated with x bound to the calculated value, and evaluation
 * errors go to the logger as warnings.
 */
using static NormeRex.Analysis.Core.ReportContents.SampleContent;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NumericalFormatting = NormeRex.Data.Xml.NumericalFormatting;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Expressions;
using NormeRex.PlugIns.TransformDataCaching;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace NormeRex.Analysis.Core.TransformContentGeneration.Generators.Tables
{
    internal class DrcFitTableColumnBuilder
    {
        private IContextualEvaluator Evaluator { get; }

        private ICalculationLoggerBase Logger { get; }

        public DrcFitTableColumnBuilder(IContextualEvaluator evaluator, ICalculationLoggerBase logger)
        {
            Evaluator = evaluator ?? throw new ArgumentNullException(nameof(evaluator));
            Logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public DrcFitTableColumnBuilderResult Build(CurveEvaluationResult curveEvaluationResult)
        {
            if (!curveEvaluationResult.IsSuccessful)
                return BuildErrorColumn(curveEvaluationResult);

            return BuildSuccessfulColumn(curveEvaluationResult);
        }

        private DrcFitTableColumnBuilderResult BuildSuccessfulColumn(CurveEvaluationResult curveEvaluationResult)
        {
            // Labels are only considered when the list is non-null and non-empty; if no condition
            // holds, the plain value column is used.
            if (curveEvaluationResult.CurveEvaluation.SampleReportLabel?.Any() ?? false)
            {
                // ToArray runs the lazy rule filter once, so each condition is evaluated and each
                // warning is logged only once.
                var rules = GetApplicableRules(curveEvaluationResult).ToArray();
                if (rules.Any())
                    return BuildColumnWithRuleLabels(curveEvaluationResult, rules);
            }

            return BuildColumn(curveEvaluationResult);
        }

        private DrcFitTableColumnBuilderResult BuildColumn(CurveEvaluationResult curveEvaluationResult)
        {
            var column = new SampleContentColumn(
                curveEvaluationResult.CurveEvaluation.Description,
                DoubleFormatting.Format(curveEvaluationResult.CalculatedValue, curveEvaluationResult.CurveEvaluation.NumericalFormatting));

            return new DrcFitTableColumnBuilderResult(column);
        }

        private DrcFitTableColumnBuilderResult BuildColumnWithRuleLabels(CurveEvaluationResult curveEvaluationResult, ReportLabelRule[] rules)
        {
            var ruleStyle = GetReportLabelRuleStyle(rules);
            var labels = rules.Select(x => EvaluateLabelVariables(x.Label, curveEvaluationResult.CalculatedValue, curveEvaluationResult.CurveEvaluation.NumericalFormatting));
            // Evaluated labels are joined by a single comma with no space, e.g. evaluated labels A
            // and B give the title A,B.
            var title = string.Join(",", labels);

            var column = new SampleContentColumn(curveEvaluationResult.CurveEvaluation.Description, title)
            {
                StockImage = ruleStyle.Image,
                Background = ruleStyle.Background,
                Foreground = ruleStyle.Foreground,
            };

            // The row's highlight colour is the style's background colour; without
            // HighlightTableRow the column keeps its colours but the row is not marked.
            return ruleStyle.HighlightTableRow
                ? new DrcFitTableColumnBuilderResult(column, ruleStyle.Background)
                : new DrcFitTableColumnBuilderResult(column);
        }

        private DrcFitTableColumnBuilderResult BuildErrorColumn(CurveEvaluationResult curveEvaluationResult)
        {
            var column = new SampleContentColumn(curveEvaluationResult.CurveEvaluation.Description, curveEvaluationResult.ErrorMessage)
            {
                IsError = true,
            };

            return new DrcFitTableColumnBuilderResult(column);
        }

        /// <summary>
        /// Picks the first rule, in label order, that has a back or fore colour. Earlier rules
        /// without colours are passed over even if they have a symbol. When no rule has colours,
        /// the default style is used, with no image, empty colours and no highlight.
        /// </summary>
        private ReportLabelRuleStyle GetReportLabelRuleStyle(ReportLabelRule[] rules)
        {
            foreach (var rule in rules)
            {
                if (IsRuleWithStyle(rule))
                {
                    return new ReportLabelRuleStyle(
                        GetRuleLabelSymbol(rule),
                        rule.BackColour,
                        rule.ForeColour,
                        rule.HighlightTableRowSpecified && rule.HighlightTableRow);
                }
            }

            return ReportLabelRuleStyle.DefaultStyle;
        }

        private bool IsRuleWithStyle(ReportLabelRule rule)
        {
            return !string.IsNullOrWhiteSpace(rule.BackColour)
                || !string.IsNullOrWhiteSpace(rule.ForeColour);
        }

        /// <summary>
        /// Lazily yields the rules whose condition evaluates to a positive, non-NaN number; e.g. 1
        /// keeps a rule, while 0, -2 or NaN drop it. A non-blank error text from the evaluator
        /// means the condition failed, and that rule is skipped with a warning instead of stopping
        /// the column.
        /// </summary>
        private IEnumerable<ReportLabelRule> GetApplicableRules(CurveEvaluationResult evaluationResult)
        {
            foreach (var rule in evaluationResult.CurveEvaluation.SampleReportLabel)
            {
                double condition;
                // The condition is evaluated in the current culture, while the {x} placeholders in
                // labels are filled using the invariant culture.
                var evaluateError = Evaluator
                    .WithVar("x", evaluationResult.CalculatedValue)
                    .TryEvaluateInCurrentCulture(rule.Condition, out condition);

                var ruleLabel = rule.Label;

                if (!string.IsNullOrWhiteSpace(evaluateError))
                {
                    Logger.Write(
                        $"Cannot evaluate sample report label '{ruleLabel}': {evaluateError}",
                        CalculationLogLevel.Warning);
                    continue;
                }

                if (condition <= 0 || double.IsNaN(condition))
                    continue;

                yield return rule;
            }
        }

        private StockImageType? GetRuleLabelSymbol(Rule rule)
        {
            // An unspecified symbol or RuleSymbol.Empty means the style carries no image.
            if (!rule.SymbolSpecified || rule.Symbol == RuleSymbol.Empty)
                return null;

            return _sampleLabelsImages[(int)rule.Symbol];
        }

        /// <summary>
        /// Keys are RuleSymbol values cast to int, mapping symbols 1 to 3 to stock icons.
        /// </summary>
        private readonly Dictionary<int, StockImageType> _sampleLabelsImages = new Dictionary<int, StockImageType>
        {
            { 1, StockImageType.Icon16Bullet },
            { 2, StockImageType.Icon16Arrow },
            { 3, StockImageType.Icon16Exclamation },
        };

        /// <summary>
        /// Passes the label through TranslateFromCurrentToInvariant, then replaces every {x}
        /// placeholder with the value formatted by the evaluation's numerical formatting in the
        /// invariant culture.
        /// </summary>
        private string EvaluateLabelVariables(string label, double xValue, NumericalFormatting formatting)
        {
            return label.TranslateFromCurrentToInvariant().Replace("{x}", DoubleFormatting.Format(xValue, formatting, "", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Holds the image, colours and row-highlight flag chosen for a labelled column.
        /// </summary>
        private class ReportLabelRuleStyle
        {
            public static readonly ReportLabelRuleStyle DefaultStyle =
                new ReportLabelRuleStyle(null, string.Empty, string.Empty, false);

            public StockImageType? Image { get; }
            public string Background { get; }
            public string Foreground { get; }
            public bool HighlightTableRow { get; }

            public ReportLabelRuleStyle(StockImageType? image, string background, string foreground, bool highlightTableRow)
            {
                Image = image;
                Background = background;
                Foreground = foreground;
                HighlightTableRow = highlightTableRow;
            }
        }
    }
}
