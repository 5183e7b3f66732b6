/*
 * Adapts a .NET Regex to the macro matcher contract. For each match, the macro key is read from
 * the named group given at construction. Replace hands that key to a ReplacementEvaluator for
 * substitution, and Enumerate passes it with the match position to a selector. Deriving from
 * MarshalByRefObject lets the matcher be used across AppDomain boundaries by reference.
 */
namespace BuildInfo
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using NormeRex.Macro;

    internal class RegexMacroMatcher :
        MarshalByRefObject, 
        IMacroMatcher
    {
        private readonly Regex expression;
        private readonly string key;

        public RegexMacroMatcher(string expression, string key)
        {
            this.expression = new Regex(expression);
            this.key = key;
        }

        private Regex Expression => expression;

        private string Key => key;

        public string Replace(string input, ReplacementEvaluator evaluator)
        {
            return this.Expression.Replace(input, match =>
            {
                var value = match.Groups[this.Key].Value;

                // When the evaluator does not recognise the key, the whole match, delimiters
                // included, is written back unchanged.
                return evaluator.Evaluate(value, out var result)
                    ? result
                    : match.Value;
            });
        }

        public IEnumerable<TResult> Enumerate<TResult>(string input, Func<string, int, TResult> selector)
        {
            if (selector == null)
            {
                throw new ArgumentNullException(nameof(selector));
            }

            return Expression.Matches(input).OfType<Match>().Select(match =>
            {
                var value = match.Groups[this.Key].Value;
                return selector(value, match.Index);
            });
        }
    }
}
