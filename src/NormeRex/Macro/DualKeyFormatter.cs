namespace NormeRex.Macro
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Two key forms read as one: keys are written in the first form, and both forms are matched,
    /// the first before the second.
    /// </summary>
    public class DualKeyFormatter : MarshalByRefObject, IMacroKeyFormatter, IMacroMatcher
    {
        private readonly IMacroKeyFormatter writer;

        private readonly IMacroKeyFormatter first;

        private readonly IMacroKeyFormatter second;

        public DualKeyFormatter(IMacroKeyFormatter first, IMacroKeyFormatter second)
            : this(first, first, second)
        {
        }

        /// <summary>
        /// Keys are written in the form of <paramref name="writer"/>; <paramref name="first"/> is matched
        /// before <paramref name="second"/>.
        /// </summary>
        protected DualKeyFormatter(IMacroKeyFormatter writer, IMacroKeyFormatter first, IMacroKeyFormatter second)
        {
            this.writer = writer;
            this.first = first;
            this.second = second;
        }

        public IMacroMatcher Matcher => this;

        public string Format(object value)
        {
            return this.writer.Format(value);
        }

        public string Format(string value)
        {
            return this.writer.Format(value);
        }

        public string Replace(string input, ReplacementEvaluator evaluator)
        {
            return this.second.Matcher.Replace(this.first.Matcher.Replace(input, evaluator), evaluator);
        }

        public IEnumerable<TResult> Enumerate<TResult>(string input, Func<string, int, TResult> selector)
        {
            return this.first.Matcher.Enumerate(input, selector).Concat(this.second.Matcher.Enumerate(input, selector));
        }
    }
}
