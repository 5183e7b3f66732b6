/*
 * Pairs a predicate that detects a problem with a point with a function that builds the matching
 * message. Callers test HasError first and call GetError only for a matching rule, and both
 * delegates are required.
 */
using System;

namespace NormeRex.Analysis.Core.Helpers
{
    internal class ValidationRule
	{
		private Func<EvaluationPoint, bool> Rule { get; }

		private Func<EvaluationPoint, string> ErrorBuilder { get; }

		public ValidationRule(
			Func<EvaluationPoint, bool> errorDetector,
			Func<EvaluationPoint, string> errorBuilder
			)
		{
			Rule = errorDetector ?? throw new ArgumentNullException(nameof(errorDetector));

			ErrorBuilder = errorBuilder ?? throw new ArgumentNullException(nameof(errorBuilder));
		}

		public bool HasError(EvaluationPoint point)
		{
			return Rule(point);
		}

		public string GetError(EvaluationPoint point)
		{
			return ErrorBuilder(point);
		}
	}
}
