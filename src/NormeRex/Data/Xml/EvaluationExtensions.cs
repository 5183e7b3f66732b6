using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace NormeRex.Data.Xml
{
    /// <summary>
    /// EvaluationExtensions
    /// </summary>
    public static class EvaluationExtensions
    {
        /// <summary>
        /// Validates the specified evaluations.
        /// </summary>
        /// <param name="evaluations">The evaluations.</param>
        /// <returns>The name of the evaluation that is invalid. Null if all evaluations are valid.</returns>
        public static string Validate(this System.Collections.Generic.IEnumerable<IEvaluation> evaluations)
        {
            // Unnamed evaluations are left out, so several empty names never count as duplicates.
            var names = evaluations.Where(ev => !string.IsNullOrEmpty(ev.Name)).Select(ev => ev.Name).ToArray();

            // Despite the summary, a duplicate yields a message, not the duplicated name;
            // comparison is case-sensitive.
            if (names.Length != names.Distinct().Count())
            {
                return "All evaluations names should be unique.";
            }

            // Any character outside ASCII letters, digits and underscore marks the name invalid.
            var invalidName = names.FirstOrDefault(name => Regex.IsMatch(name, @"[^a-zA-Z0-9_]"));

            if (!string.IsNullOrEmpty(invalidName))
            {
                return $"Evaluation name '{invalidName}' is invalid. Only letters, digits or underscores allowed.";
            }

            return null;
        }
    }
}
