using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using static NormeRex.Analysis.Core.ReportContents.SampleContent;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NumericalFormatting = NormeRex.Data.Xml.NumericalFormatting;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Expressions;
using NormeRex.PlugIns.TransformDataCaching;

namespace Charting
{
    /// <summary>
    /// NCM-19132: 
    /// Handles calculated outputs for FitEvaluationTable's sample report labels.
    /// This class handles both dose-response and normal general curve fit settings.
    /// </summary>
    internal class SampleReportBuilder
    {   
        private readonly IContextualEvaluator _evaluator;

        // for processing sampleReportLabels of curveEvaluationResult
        private readonly ICalculationLoggerBase _logger;

        // StockImageType mapping for rule rows
        private readonly Dictionary<int, StockImageType> _stockImageTypeMapping = new Dictionary<int, StockImageType>
        {
            { 1, StockImageType.Cross },
            { 2, StockImageType.Tick },
            { 3, StockImageType.Error }
        };

        // Ctor:
        public SampleReportBuilder(
            IContextualEvaluator evaluator,
            ICalculationLoggerBase logger)
        {
            // Logger is checked too, because rule evaluation errors are written to it as warnings.
            if (evaluator == null)
            {
                throw new ArgumentNullException("evaluator");
            }

            _evaluator = evaluator;
            _logger = logger ?? throw new ArgumentNullException("logger");
        }

        private IContextualEvaluator Evaluator
        {
            get
            {
                return _evaluator;
            }
        }

        private ICalculationLoggerBase Logger
        {
            get
            {
                return _logger;
            }
        }

        //---------------------------------------------------------------

        /// <summary>
        /// Returns a SampleContentResult instance containing the evaluated output column:
        /// </summary> 
        public SampleContentResult BuildSampleContent(CurveEvaluationResult curveEvaluationResult)
        {
            // Failed results show their error message and never evaluate label rules.
            if (!curveEvaluationResult.IsSuccessful)
            {
                return CreateReportOnError(curveEvaluationResult);
            }

            return CreateReportOnEvaluationResult(curveEvaluationResult);   // evaluated curveEvaluationResult.
        }

        //-------------------------------------------------------------
        // NCM-19132: Create report on evaluation result
        private SampleContentResult CreateReportOnEvaluationResult(CurveEvaluationResult curveEvaluationResult)
        {
            var sampleReportLabels = curveEvaluationResult.CurveEvaluation.SampleReportLabel;

            // Null or empty label arrays skip rule evaluation entirely and fall back to the
            // formatted value.
            if (sampleReportLabels != null && sampleReportLabels.Any())
            {
                var rules = GetSampleReportLabels(curveEvaluationResult).ToArray();
                // Materialized once so the lazy evaluator runs each condition a single time, which
                // avoids duplicate warnings, and the same rules are used for styling and for
                // labels.
                if (rules.Any())
                {
                    return CreateReportWithSampleReportLabel(curveEvaluationResult, rules);
                }
            }

            // Default to the formatted calculated value
            // if there is no matching sample report label
            return CreateReportWithCalculatedValue(curveEvaluationResult); 
        }

        //-------------------------------------------------------------

        /// <summary>
        /// Using calculated value for the result when there's no rule passed from sample report label.
        /// </summary>
        private SampleContentResult CreateReportWithCalculatedValue(CurveEvaluationResult curveEvaluationResult)
        {            
            // Return results:
            return new SampleContentResult(
                // Description + Actual Result:
                new SampleContentColumn(
                    curveEvaluationResult.CurveEvaluation.Description,
                    DoubleFormatting.Format(
                        curveEvaluationResult.CalculatedValue,
                        curveEvaluationResult.CurveEvaluation.NumericalFormatting,
                        "",
                        CultureHolder.Culture)));
        }

        //-------------------------------------------------------------
        // NCM-19132: 
        // it takes the first coloured sample report label and applies its style to the column / row
        private SampleContentResult CreateReportWithSampleReportLabel(CurveEvaluationResult curveEvaluationResult,
            ReportLabelRule[] sampleReportLabelRule)
        {
            // Only the first coloured rule sets image, colours and highlighting; later matches add
            // only their label text.
            var result = GetRowStyle(sampleReportLabelRule);

            // Labels of all matching rules, joined with commas:
            List<string> resultContent = (
                from rule in sampleReportLabelRule
                select FormatLabel(rule.Label, curveEvaluationResult.CalculatedValue, curveEvaluationResult.CurveEvaluation.NumericalFormatting)).ToList();

            // Labels are joined without spaces, for example "Low,Outlier"; rules stay in their
            // declared order.
            var sampleReportLabel = string.Join(",", resultContent);

            var column = new SampleContentColumn(curveEvaluationResult.CurveEvaluation.Description, sampleReportLabel)
            {
                StockImage = result.Image,
                Background = result.Background,
                Foreground = result.Foreground
            };

            // The row highlight uses the background colour, which may be empty when the rule set
            // only a foreground.
            return result.HighlightTableRow
                ? new SampleContentResult(column, result.Background)
                : new SampleContentResult(column);
        }

        //-------------------------------------------------------------

        private SampleContentResult CreateReportOnError(CurveEvaluationResult curveEvaluationResult)
        {
            // Return results:
            return new SampleContentResult(
                // Error Message:
                new SampleContentColumn(curveEvaluationResult.CurveEvaluation.Description, curveEvaluationResult.ErrorMessage) { IsError = true });
        }

        //-------------------------------------------------------------

        // Returns the style of the first rule that specifies a colour:
        private RowStyle GetRowStyle(ReportLabelRule[] sampleReportLabelRule)
        {
            foreach (var rule in sampleReportLabelRule)
            {
                // Rules without any colour are skipped even if they have a symbol, so their symbol
                // is never shown.
                if (HasColour(rule))
                {
                    return new RowStyle(
                        GetStockImage(rule),
                        rule.BackColour,
                        rule.ForeColour,
                        rule.HighlightTableRowSpecified && rule.HighlightTableRow);
                }
            }

            // With no coloured rule the column has no image, empty colours and no row highlight.
            return RowStyle.Empty;
        }

        // Whether a rule specifies a background or foreground colour:
        private bool HasColour(ReportLabelRule rule)
        {
            // A blank background still counts when a foreground is set.
            if (string.IsNullOrWhiteSpace(rule.BackColour))
            {
                return !string.IsNullOrWhiteSpace(rule.ForeColour);
            }

            return true;
        }

        //-------------------------------------------------------------
        /// <summary>
        /// NCM-19132
        /// Returns the rules whose condition evaluates to a positive value against the calculated value
        /// </summary>
        private IEnumerable<ReportLabelRule> GetSampleReportLabels(CurveEvaluationResult curveEvaluationResult)
        {
            ReportLabelRule[] rules = curveEvaluationResult.CurveEvaluation.SampleReportLabel;

            // The calculated value is bound as "x" for each condition, so a condition such as "x >
            // 10" is tested against this result.
            foreach (var rule in rules)
            {
                // Evaluate condition:
                var error = Evaluator.
                    WithVar("x", curveEvaluationResult.CalculatedValue, false).
                    TryEvaluateInCurrentCulture(rule.Condition, out double value);

                var label = rule.Label;

                // A failing condition is logged and dropped, so it neither matches nor stops the
                // remaining rules.
                if (!string.IsNullOrWhiteSpace(error))
                {
                    // Log the evaluation error:
                    Logger.Write("Cannot evaluate sample report label '" + label + "': " + error, CalculationLogLevel.Summary);

                    continue; // Avoid using malformed conditions:
                }

                // Skip zero or less
                if (value <= 0 || double.IsNaN(value))
                {
                    continue;
                }

                yield return rule;
            }
        }

        // Returns the stock image for a rule's symbol, if any:
        private StockImageType? GetStockImage(Rule rule)
        {
            // An unset or default symbol gives no image rather than a lookup.
            if (!rule.SymbolSpecified || rule.Symbol == default(RuleSymbol))
            {
                return null;
            }

            // Only symbol values 1 to 3 are mapped; any other value throws KeyNotFoundException.
            return _stockImageTypeMapping[(int)rule.Symbol];
        }

        // Replaces {x} in the label with the formatted calculated value:
        private string FormatLabel(string label, double calculatedValue, NumericalFormatting numericalFormatting)
        {
            // The value is formatted in the invariant culture to match the label translated to
            // invariant form; with a two-decimal format, 3.14159 makes "x={x}" read "x=3.14".
            return ExpressionHelper.TranslateFromCurrentToInvariant(label).Replace(
                "{x}",
                DoubleFormatting.Format(calculatedValue, numericalFormatting, "", CultureInfo.InvariantCulture));
        }

        // Returns for the final output columns both image and highlight / background color               
        private class RowStyle
        {
            public StockImageType? Image { get; }

            public string Background { get; }

            public string Foreground { get; }

            public bool HighlightTableRow { get; }

            public RowStyle(
                StockImageType? image,
                string background,
                string foreground,
                bool highlightTableRow)
            {
                Image = image;
                Background = background;
                Foreground = foreground;
                HighlightTableRow = highlightTableRow;
            }

            // default result returns no Image
            public static readonly RowStyle Empty =
                new RowStyle(null,
                "", "", false);
        }
    }
}
