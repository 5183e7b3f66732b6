using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Macro
{
    /// <summary>
    /// Represents a container of multiple macro bundles
    /// </summary>
    public class CompositeMacroBundle : MarshalByRefObject, IMacroBundle
    {
        private IMacroBundle[] Bundles { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositeMacroBundle"/> class
        /// </summary>
        /// <param name="bundles">The input bundles to group</param>
        public CompositeMacroBundle(IEnumerable<IMacroBundle> bundles)
        {
            if (bundles == null) throw new ArgumentNullException(nameof(bundles));

            // The sequence is copied once here, so later changes to the caller's collection are
            // not seen and a lazy query is not run again on each call.
            this.Bundles = bundles.ToArray();
        }

        /// <inheritdoc />
        public IEnumerable<IMacro> Enumerate()
        {
            // Macros come back in bundle order. A name held by two bundles is yielded twice, once
            // from each.
            return this.Bundles
                       .SelectMany(bundle => bundle.Enumerate());
        }

        /// <inheritdoc />
        public IEnumerable<IMacroReference> FindAll(string input)
        {
            // Each bundle scans the original input on its own, so references from different
            // bundles may overlap or repeat at the same index.
            return this.Bundles
                       .SelectMany(bundle => bundle.FindAll(input));
        }

        /// <inheritdoc />
        public string Replace(string input, MacroValueEvaluator valueEvaluator)
        {
            // Bundles run in sequence, each one getting the previous bundle's output. A value
            // inserted by an earlier bundle can therefore be replaced again by a later one if it
            // contains a matching key.
            return this.Bundles
                       .Aggregate(
                           input,
                           (current, bundle) => bundle.Replace(current, valueEvaluator));
        }
    }
}
