/*
 * Control chart that lets the observation settings override the target mean and the SD. When
 * Settings.Target or Settings.SpecifiedSD is non-empty, that text is evaluated as an expression,
 * and the matching label, and for the target the mean colour, switch to the target or specified-SD
 * variants. Otherwise the values and labels from the base class apply. The expression evaluator is
 * created on first use and reused afterwards.
 */
using NormeRex.Analysis.Expressions;
using NormeRex.Data.Xml;
using NormeRex.QualityControl.Reports;

namespace Charts
{
    internal class ControlChartReport : ControlChartBase
    {

        private const string TargetMeanLabel = "Target Mean";
        private const string GreenColor = "Green";
        private const string SpecifiedSDSeriesName = "SpecifiedSD";
        /// <summary>
        /// Stays null until the first expression is evaluated, then holds the same evaluator for
        /// later calls.
        /// </summary>
        private Evaluator _analysisExpressionEvaluator;

        #region Constructors
        protected internal ControlChartReport(ObservationSet observationSet) : base(observationSet)
        {
        }
        #endregion

        #region Properties
        protected override string DefaultTitle => "Control Chart";

        /// <summary>
        /// These overrides use the same non-empty tests as GetTargetValue and GetSpecifiedSd below.
        /// </summary>
        protected override string MeanLabel => HasTarget ? TargetMeanLabel : base.MeanLabel;
        protected override string MeanColour => HasTarget ? GreenColor : base.MeanColour;
        protected override string SdLabel => HasSpecifiedSD ? SpecifiedSDSeriesName : base.SdLabel;
        private bool HasTarget => !string.IsNullOrEmpty(Settings.Target);
        private bool HasSpecifiedSD => !string.IsNullOrEmpty(Settings.SpecifiedSD);

        private Evaluator AnalysisExpressionEvaluator => GetAnalysisExpressionEvaluator();

        #endregion

        #region Private chart helpers

        private Evaluator GetAnalysisExpressionEvaluator()
        {
            return _analysisExpressionEvaluator ??= CreateEvaluator();
        }

        protected override double GetTargetValue()
        {
            return HasTarget ? CalculateExpression(Settings.Target) : base.GetTargetValue();
        }

        protected override double GetSpecifiedSd()
        {
            return HasSpecifiedSD ? CalculateExpression(Settings.SpecifiedSD) : base.GetSpecifiedSd();
        }

        private double CalculateExpression(string expression)
        {
            var result = AnalysisExpressionEvaluator.EvaluateInCurrentCulture(expression);
            // An invalid expression stops report generation with a ConfigurationException that
            // carries the evaluator's message, instead of returning a value.
            if (!result.IsValid)
            {
                throw new ConfigurationException(result.ErrorMessage);
            }
            return result.Result;
        }
        #endregion
    }
}
