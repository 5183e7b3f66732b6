/*
 * Supplies a bundle with no macros, and each call to Empty returns a new instance.
 */
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Macro
{
    public static class MacroBundles
    {
        public static IMacroBundle Empty() => new EmptyMacroBundle();

        private class EmptyMacroBundle : IMacroBundle
        {
            public IEnumerable<IMacro> Enumerate() => Enumerable.Empty<IMacro>();

            public IEnumerable<IMacroReference> FindAll(string input) => Enumerable.Empty<IMacroReference>();

            /// <summary>
            /// With nothing to substitute, the input comes back as given, null included.
            /// </summary>
            public string Replace(string input, MacroValueEvaluator valueEvaluator) => input;
        }
    }
}
