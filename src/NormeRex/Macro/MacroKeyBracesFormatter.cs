/*
 * Writes macro keys between an opening and a closing delimiter. Its key expression excludes every
 * delimiter character, so a key stops at the first delimiter.
 */
using System.Linq;

namespace NormeRex.Macro
{
    public class MacroKeyBracesFormatter : MacroKeyPatternFormatter
    {
        private readonly string macroExpression;

        /// <summary>
        /// For open "$(" and close ")", the pattern is "$({0})" and the excluded characters are
        /// '$', '(' and ')'.
        /// </summary>
        public MacroKeyBracesFormatter(string open, string close) : this(open + "{0}" + close, open.Union(close).Distinct().ToArray())
        {
        }

        public MacroKeyBracesFormatter(string pattern, params char[] escapeChars) : base(pattern)
        {
            this.macroExpression = AnyOrBetweenPattern(escapeChars);
        }

        protected override string MacroExpression => this.macroExpression;

        private string AnyOrBetweenPattern(params char[] escapeChars)
        {
            if (!escapeChars.Any())
            {
                // With no delimiter characters, the key is any text, matched lazily.
                return ".*?";
            }

            return BetweenPattern(escapeChars);
        }

        private string BetweenPattern(params char[] escapeChars)
        {
            // Each character is backslash-escaped, so the example above yields "[^\$\(\)]*?".
            var escapeCharGroup = string.Join("", escapeChars.Select(x => string.Format(@"\{0}", x)));
            return $"[^{escapeCharGroup}]*?";
        }
    }
}
