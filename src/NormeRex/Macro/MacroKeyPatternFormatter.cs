namespace NormeRex.Macro
{
    using System;
    using System.Linq;
    using System.Text.RegularExpressions;
    using BuildInfo;

    /// <summary>
    /// Base formatter that wraps a key in a string.Format pattern and builds a regex from the same
    /// pattern.
    /// </summary>
    public abstract class MacroKeyPatternFormatter : MarshalByRefObject, IMacroKeyFormatter
    {
        private const string MacroGroupKey = "MACRO";

        private readonly string pattern;

        protected MacroKeyPatternFormatter(string pattern)
        {
            this.pattern = pattern;
        }

        protected abstract string MacroExpression { get; }

        private string Pattern => pattern;

        /// <summary>
        /// A new matcher, with a newly compiled regex, is built on every access.
        /// </summary>
        public IMacroMatcher Matcher => new RegexMacroMatcher(Expression, MacroGroupKey);

        /// <summary>
        /// The key expression is placed into the format pattern as a named group, so the matcher
        /// reads the key from that group. The text around the placeholder is matched literally, so
        /// a key is found in the form that Format writes it.
        /// </summary>
        private string Expression => string.Join($"(?<{MacroGroupKey}>{MacroExpression})", Pattern.Split(new[] { "{0}" }, StringSplitOptions.None).Select(Regex.Escape));

        public string Format(object value)
        {
            return Format($"{value}");
        }

        public string Format(string value)
        {
            // Throws FormatException if the pattern does not contain a valid {0} placeholder.
            return string.Format(Pattern, value);
        }
    }
}
