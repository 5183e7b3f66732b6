namespace NormeRex.Macro
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Stands for a formatter and also reads the keys of another one: keys are written in the form
    /// of the formatter it stands for, and the other form is matched before it, so a longer form
    /// that holds the shorter one (e.g. "{{{key}}}" and "{key}") is taken whole.
    /// </summary>
    public class ProxyKeyFormatter : MarshalByRefObject, IMacroKeyFormatter, IMacroMatcher
    {
        private readonly IMacroKeyFormatter formatter;

        private readonly IMacroKeyFormatter proxied;

        public ProxyKeyFormatter(IMacroKeyFormatter formatter, IMacroKeyFormatter proxied)
        {
            this.formatter = formatter;
            this.proxied = proxied;
        }

        public IMacroMatcher Matcher => this;

        public string Format(object value)
        {
            return this.formatter.Format(value);
        }

        public string Format(string value)
        {
            return this.formatter.Format(value);
        }

        public string Replace(string input, ReplacementEvaluator evaluator)
        {
            return this.formatter.Matcher.Replace(this.proxied.Matcher.Replace(input, evaluator), evaluator);
        }

        public IEnumerable<TResult> Enumerate<TResult>(string input, Func<string, int, TResult> selector)
        {
            return this.proxied.Matcher.Enumerate(input, selector).Concat(this.formatter.Matcher.Enumerate(input, selector));
        }
    }
}
