/*
 * Evaluates quality-control rules over a set of observations and folds them into one result.
 * EvaluateRules lazily yields an implicit ±SD-range outcome, when observations exist and SD limits
 * are positive, followed by one outcome per configured rule expression. GetSummaryResult keeps the
 * outcome with the highest ObservationResultType value. When no outcome is produced, it falls back
 * to GetFallbackResult, which checks for no observations, then flagged indices, then excluded
 * observations, then passes. ObservationOutcome is an immutable record of one rule's type,
 * summary, expression and description.
 */
namespace Charts
{
    using NormeRex.Analysis.Expressions;
    using NormeRex.Data.Xml;
    using NormeRex.QualityControl.Reports;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class ObservationEvaluator : EvaluationAnalyzerBase
    {
        public ObservationEvaluator(ObservationSet observationSet) : base(observationSet)
        {
        }
    
        private ObservationSettings Settings { get { return EvaluatedObservationSettings.ObservationSettings; } }
        private IReadOnlyList<int> ObservationIndices { get { return EvaluatedObservationSettings.ObservationIndices; } }
    
        /// <summary>
        /// SD limits count only when specified and strictly positive, so a specified 0 or negative
        /// value disables the range check.
        /// </summary>
        private bool HasSDLimits
        {
            get
            {
                if (Settings.SDLimitsSpecified) return Settings.SDLimits > 0;
                return false;
            }
        }
    
        private bool HasImplicitRule
        {
            get
            {
                if (EvaluatedObservationSettings.HasObservations) return HasSDLimits;
                return false;
            }
        }
    
        private bool HasExcludedObservations
        {
            get { return EvaluatedObservationSettings.ExcludedObservations.Any(); }
        }

        /// <summary>
        /// A null Rules list gives null from the ?. call, and the == true comparison turns that
        /// into false.
        /// </summary>
        public bool HasRules
        {
            get { return EvaluatedObservationSettings.HasObservations && Settings.Rules?.Any() == true; }
        }

        /// <summary>
        /// With no observations this is always true; otherwise it needs positive SD limits or at
        /// least one excluded observation.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (EvaluatedObservationSettings.HasObservations)
                {
                    return HasSDLimits || HasExcludedObservations;
                }
                return true;
            }
        }

        public ObservationResult GetSummaryResult()
        {
            // Enumerating here runs every rule. OrderByDescending is stable, so on a tie the
            // implicit rule, yielded first, wins. FirstOrDefault gives null when nothing was
            // yielded.
            var obj = EvaluateRules().OrderByDescending(outcome => outcome.Type).FirstOrDefault();

            if (obj == null)
            {
                return GetFallbackResult();
            }

            switch (obj.Type)
            {
                case ObservationResultType.Fail:
                    return ObservationResult.Fail(obj.Description);
                case ObservationResultType.Error:
                    // For error outcomes, Summary holds the evaluator's error message rather than
                    // the rule description.
                    return ObservationResult.Error(obj.Summary);
                default:
                    return ObservationResult.Pass(obj.Description);
            }
        }

        public ObservationResult GetFallbackResult()
        {
            if (!EvaluatedObservationSettings.HasObservations)
            {
                return ObservationResult.Error("No files were specified for this QC analysis.");
            }

            // Flagged indices are checked before excluded observations, so an out-of-range fail
            // outranks evaluation errors in the fallback.
            if (EvaluatedObservationSettings.IncludedObservations.Any()
                && ObservationIndices.Any())
            {
                return ObservationResult.Fail(GetOutsideRangeMessage());
            }

            if (EvaluatedObservationSettings.ExcludedObservations.Any())
            {
                return ObservationResult.Error($"The observation expression ({Settings.Expression}) could not be evaluated for some observations. {EvaluatedObservationSettings.ExcludedObservations.First().ErrorMessage}");
            }

            // The message is null when no SD limits apply.
            return ObservationResult.Pass(GetWithinRangeMessage());
        }

        /// <summary>
        /// The iterator is lazy. The evaluator is created only once enumeration passes the implicit
        /// rule, and the using block disposes it when enumeration finishes or is abandoned.
        /// </summary>
        public IEnumerable<ObservationOutcome> EvaluateRules()
        {
            if (!EvaluatedObservationSettings.HasObservations) yield break;

            if (HasImplicitRule)
            {
                yield return EvaluateImplicitRule();
            }
            
            using (var evaluator = CreateEvaluator())
            {
                // A null Rules list yields no rule outcomes.
                foreach (var rule in Settings.Rules ?? Enumerable.Empty<ObservationSettingsRule>())
                {
                    yield return EvaluateRule(evaluator, rule);
                }
            }
        }
        
        private ObservationOutcome EvaluateImplicitRule()
        {
            if (!HasImplicitRule) throw new InvalidOperationException("This Observation has no implicit rule.");

            var sdLimits = Settings.SDLimits;

            // The synthetic rule's "-" expression is never evaluated. Its description carries the
            // limit, e.g. SDLimits 2 gives "Within ±2SD range".
            var rule = new ObservationSettingsRule
            {
                Expression = "-",
                Description = $"Within ±{sdLimits}SD range"
            };

            if (EvaluatedObservationSettings.IncludedObservations.Any() && ObservationIndices.Any())
            {
                return ObservationOutcome.Fail(rule);
            }

            if (HasExcludedObservations)
            {
                return ObservationOutcome.Error(rule, EvaluatedObservationSettings.ExcludedObservations.First().ErrorMessage);
            }

            return ObservationOutcome.Pass(rule);
        }

        private ObservationOutcome EvaluateRule(Evaluator evaluator, ObservationSettingsRule rule)
        {
            // A non-empty error message means evaluation failed, and the value is then ignored.
            var errorMessage = evaluator.TryEvaluateInCurrentCulture(rule.Expression, out var value);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                return ObservationOutcome.Error(rule, errorMessage);
            }
        
            // Written as a negated comparison so that NaN also fails. A magnitude of 0.001 or less
            // fails, e.g. 0.0005 or -0.001, while 0.002 or -5 pass.
            if (!(Math.Abs(value) > 0.001))
            {
                return ObservationOutcome.Fail(rule);
            }
        
            return ObservationOutcome.Pass(rule);
        }

        /// <summary>
        /// With 3 flagged indices among 20 included observations and SDLimits 2, this gives "3 (of
        /// 20) observations are outside the ±2SD range; these are highlighted."
        /// </summary>
        private string GetOutsideRangeMessage()
            => string.Concat(
                $"{ObservationIndices.Count} (of {EvaluatedObservationSettings.IncludedObservations.Count}) observations are outside the ",
                $"±{Settings.SDLimits}SD range; these are highlighted.");

        private string GetWithinRangeMessage()
        {
            if (!HasSDLimits) return null;
            return $"All observations are within the ±{Settings.SDLimits}SD range.";
        }
    }

    internal class ObservationOutcome
    {
        private readonly ObservationResultType type;
        private readonly string summary;
        private readonly string expression;
        private readonly string description;
        
        private ObservationOutcome(ObservationResultType type, string summary, string expression, string description)
        {
            this.type = type;
            this.summary = summary;
            this.expression = expression;
            // When the rule has no description, the expression is shown in its place.
            this.description = !string.IsNullOrEmpty(description) ? description : expression;
        }
        
        /// <summary>
        /// The expression evaluated to a pass
        /// </summary>
        public static ObservationOutcome Pass(ObservationSettingsRule rule)
            => new ObservationOutcome(ObservationResultType.Pass, "Pass", rule.Expression, rule.Description);
        /// <summary>
        /// The expression evaluated to a fail
        /// </summary>
        public static ObservationOutcome Fail(ObservationSettingsRule rule)
            => new ObservationOutcome(ObservationResultType.Fail, "Fail", rule.Expression, rule.Description);
        /// <summary>
        /// The expression could not be evaluated
        /// </summary>
        public static ObservationOutcome Error(ObservationSettingsRule rule, string errorMessage)
            => new ObservationOutcome(ObservationResultType.Error, errorMessage, rule.Expression, rule.Description);
        
        public ObservationResultType Type { get { return this.type; } }
        public string Summary { get { return this.summary; } }

        /// <summary>
        /// The observation expression that has been evaluated
        /// </summary>
        public string Expression { get { return this.expression; } }

        /// <summary>
        /// How the expression has been evaluated
        /// </summary>
        public string Description { get { return this.description; } }
    }
}
