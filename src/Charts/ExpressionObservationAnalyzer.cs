/*
 * Turns the expression evaluations listed in an observation's settings into display results.
 * EvaluateAll is lazy and does nothing unless the evaluated set has observations. It then opens
 * one evaluator, reuses it for every configured evaluation and disposes it once enumeration ends.
 * Each evaluation becomes an EvaluationResult, whether it succeeds, fails or has no expression.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Expressions;
using NormeRex.Data.Xml;

namespace Charts
{
    /// <summary>
    /// Evaluates the expressions configured in the observation settings.
    /// </summary>
    internal class ExpressionObservationAnalyzer : EvaluationAnalyzerBase
    {
        #region Constructors

        public ExpressionObservationAnalyzer(ObservationSet evaluatedObservationSettings)
            : base(evaluatedObservationSettings)
        {
        }

        #endregion

        #region Properties

        private ObservationSettings ObservationSettings
        {
            get { return this.EvaluatedObservationSettings.ObservationSettings; }
        }

        /// <summary>
        /// Gets true if the observation settings contain evaluations; otherwise false.
        /// </summary>
        public bool HasEvaluations
        {
            get
            {
                var evaluations = this.ObservationSettings.Evaluations;
                // A null evaluation list counts as none, matching the empty fallback used in
                // EvaluateAll.
                if (evaluations == null)
                    return false;

                return evaluations.Any();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Evaluates each observation settings evaluation and formats the results for display.
        /// </summary>
        /// <returns>The enumeration of evaluation results.</returns>
        public IEnumerable<EvaluationResult> EvaluateAll()
        {
            // With no observations nothing is yielded and no evaluator is created, so
            // HasEvaluations can be true while this yields nothing.
            if (this.EvaluatedObservationSettings.HasObservations)
            {
                // The using block sits inside the iterator, so the evaluator is disposed when the
                // caller finishes or abandons enumeration, not when EvaluateAll returns.
                using (var evaluator = this.CreateEvaluator())
                {
                    foreach (var observationSettingsEvaluation in
                        this.ObservationSettings.Evaluations ??
                        Enumerable.Empty<ObservationSettingsEvaluation>())
                    {
                        yield return EvaluateExpressionObservationSettingsEvaluation(evaluator, observationSettingsEvaluation);
                    }
                }
            }
        }

        /// <summary>
        /// Evaluates the specified observation settings evaluation.
        /// </summary>
        /// <param name="evaluator">The expression evaluator.</param>
        /// <param name="observationSettingsEvaluation">
        /// The observation settings evaluation.
        /// </param>
        /// <returns>The evaluation result.</returns>
        private EvaluationResult EvaluateExpressionObservationSettingsEvaluation(
            Evaluator evaluator,
            ObservationSettingsEvaluation observationSettingsEvaluation)
        {
            // Blank or whitespace-only expressions are reported as errors with a zero result and
            // never reach the evaluator.
            if(string.IsNullOrWhiteSpace(observationSettingsEvaluation.Expression))
            {
                return new EvaluationResult(
                    errorMessage: "Evaluation expression not specified.",
                    result: 0,
                    expression: observationSettingsEvaluation.Expression,
                    description: observationSettingsEvaluation.Description);
            }
            
            double result;
            // The string TryEvaluateInCurrentCulture returns becomes the error message, so
            // HasError is false only when it returns null or empty; the value comes back through
            // result.
            return new EvaluationResult(
                errorMessage: 
                    evaluator.TryEvaluateInCurrentCulture(
                        observationSettingsEvaluation.Expression,
                        out result),
                result: result,
                expression: observationSettingsEvaluation.Expression,
                description: observationSettingsEvaluation.Description);
        }

        #endregion
    }
}
