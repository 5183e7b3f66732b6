using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Macro
{
    /// <summary>
    /// Generates macro bundles by using multiple input sources
    /// </summary>
    /// <typeparam name="T">The type of context to expect</typeparam>
    public abstract class CompositeMacroSource<T> : MarshalByRefObject, IMacroSource<T>
        where T : IMacroContext
    {
        /// <summary>
        /// Provides a list of sources to enumerate
        /// </summary>
        /// <returns>Enumerates a list of input sources</returns>
        protected abstract IEnumerable<IMacroSource<T>> EnumerateSources();

        /// <inheritdoc />
        public IMacroBundle GetMacros(T context)
        {
            // A null context is rejected here, before any source is asked for macros.
            if (context == null) throw new ArgumentNullException(nameof(context));

            // Null sources are skipped. Each remaining source is asked for its bundle once, when
            // the composite copies the sequence.
            return new CompositeMacroBundle(
                this.EnumerateSources()
                    .Where(source => source != null)
                    .Select(source => source.GetMacros(context)));
        }
    }
}
