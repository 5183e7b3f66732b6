/*
 * Supplies the shared search and replacement logic for macro bundles; subclasses supply the macros
 * through EnumeratePrivate and may override Contains and Get with faster lookups. The key style is
 * enumerated as a sequence of formatters, each with a matcher that finds keys in text. FindAll and
 * Replace both walk that sequence and resolve each found key through Contains and then Get.
 * Enumerate instead exposes the macros renamed to the style's default form.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Macro
{
    /// <summary>
    /// Represents a base for an <see cref="IMacroBundle"/> implementer
    /// </summary>
    public abstract class MacroBundleBase : MarshalByRefObject, IMacroBundle
    {
        private readonly IMacroKeyStyle keyStyle;

        /// <summary>
        /// Initializes a new instance of the <see cref="MacroBundleBase"/> class
        /// </summary>
        /// <param name="keyStyle">The key style instance to use</param>
        protected MacroBundleBase(IMacroKeyStyle keyStyle)
        {
            this.keyStyle = keyStyle;
        }

        private IMacroKeyStyle KeyStyle => this.keyStyle;

        /// <summary>
        /// When required, overriding enumeration of the implementer
        /// </summary>
        /// <returns>Enumerates all available macros</returns>
        protected abstract IEnumerable<IMacro> EnumeratePrivate();

        /// <inheritdoc />
        public IEnumerable<IMacro> Enumerate()
        {
            // Each macro is wrapped in a RenamedMacro named with the default formatter's
            // rendering, while the raw name stays the key used by Contains and Get.
            return this.EnumeratePrivate()
                       .Select(item => new RenamedMacro(item, this.KeyStyle.Default.Format(item.Name)));
        }

        /// <inheritdoc />
        public IEnumerable<IMacroReference> FindAll(string input)
        {
            // Each formatter scans the whole input on its own, so a key written in two styles
            // yields two references; unknown keys come back null from CreateReference and are
            // dropped.
            return KeyStyle
                .SelectMany(formatter => formatter.Matcher
                                                  .Enumerate(
                                                      input,
                                                      (key, index) => this.CreateReference(key, formatter.Format(key), index)))
                .Where(reference => reference != null);
        }

        /// <summary>
        /// Determines if the provided key is available
        /// </summary>
        /// <param name="key">The key to check</param>
        /// <returns>Result of availability</returns>
        protected virtual bool Contains(string key)
        {
            // Linear scan with ordinal, case-sensitive comparison; subclasses that keep a
            // dictionary override this.
            return this.EnumeratePrivate().Any(item => IsKeyMatch(item, key));
        }

        /// <summary>
        /// Gets the value based on the provided key
        /// </summary>
        /// <param name="key">The key to request</param>
        /// <returns>The value at the key</returns>
        protected virtual IMacro Get(string key)
        {
            // With duplicate names the first enumerated macro wins; returns null when none
            // matches.
            return this.EnumeratePrivate().FirstOrDefault(item => IsKeyMatch(item, key));
        }

        private IMacroReference CreateReference(string key, string matched, int index)
        {
            // Contains is checked first so Get is never asked for an absent key, which matters for
            // overrides that throw on missing keys.
            return !this.Contains(key) ? null : new MacroReference(this.Get(key), matched, index);
        }

        /// <inheritdoc />
        public string Replace(string input, MacroValueEvaluator valueEvaluator)
        {
            // Formatters run in sequence, each over the previous pass's output, so text inserted
            // by one pass can be matched by a later formatter.
            return this.KeyStyle
                       .Aggregate(
                           input,
                           (current, formatter) => formatter.Matcher.Replace(current, new MacroReplacementEvaluator(this, valueEvaluator)));
        }

        private static bool IsKeyMatch(IMacro item, string key)
        {
            return string.Equals(item.Name, key);
        }

        private class MacroReplacementEvaluator : ReplacementEvaluator
        {
            private readonly MacroBundleBase bundle;

            private readonly MacroValueEvaluator valueEvaluator;

            public MacroReplacementEvaluator(MacroBundleBase bundle, MacroValueEvaluator valueEvaluator)
            {
                this.bundle = bundle;
                this.valueEvaluator = valueEvaluator;
            }

            private MacroBundleBase MacroBundle => this.bundle;

            private MacroValueEvaluator ValueEvaluator => this.valueEvaluator;

            /// <summary>
            /// Unknown keys report false with a null replacement; known ones are turned into text
            /// by the caller-supplied evaluator.
            /// </summary>
            public override bool Evaluate(string key, out string replacement)
            {
                replacement = null;

                if (!this.MacroBundle.Contains(key))
                {
                    return false;
                }

                replacement = this.ValueEvaluator(this.MacroBundle.Get(key));

                return true;
            }
        }

        private class MacroReference : IMacroReference
        {
            private readonly IMacro macro;

            private readonly string key;

            private readonly int startIndex;

            public MacroReference(IMacro macro, string key, int startIndex)
            {
                this.macro = macro;
                this.key = key;
                this.startIndex = startIndex;
            }

            public IMacro Macro => this.macro;

            public string Key => this.key;

            public int StartIndex => this.startIndex;
        }
    }
}
