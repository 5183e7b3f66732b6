/*
 * Pairs a test on an evaluation point with a function that words the error for that point, so a
 * validator can hold an ordered list of rules and ask each whether a point breaks it and what to
 * report. Both delegates are required and fixed at construction.
 */
using NormeRex.Analysis.Core.Helpers;
using System;

namespace Charting
{
    internal class ValidationRule
    {
        private readonly Func<EvaluationPoint, bool> ruleChecker;
        private readonly Func<EvaluationPoint, string> errorBuilder;
        public ValidationRule(Func<EvaluationPoint, bool> errorDetector, Func<EvaluationPoint, string> errorBuilder)
        {
            this.ruleChecker = errorDetector ?? throw new ArgumentNullException(nameof(errorDetector));
            this.errorBuilder = errorBuilder ?? throw new ArgumentNullException(nameof(errorBuilder));
        }
        private Func<EvaluationPoint, bool> Rule
        {
            get
            {
                return this.ruleChecker;
            }
        }
        private Func<EvaluationPoint, string> ErrorBuilder
        {
            get
            {
                return this.errorBuilder;
            }
        }

        public bool IsViolatedBy(EvaluationPoint point)
        {
            // Returns the test's result unchanged; true marks a violation.
            return this.Rule.Invoke(point);
        }
        public string BuildError(EvaluationPoint point)
        {
            return this.ErrorBuilder.Invoke(point);
        }
    }
}
