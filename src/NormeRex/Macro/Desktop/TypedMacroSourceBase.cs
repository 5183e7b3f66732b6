/*
 * Base class for macro sources that map context-type flags to bundle builders. Subclasses fill
 * TypesMap in their constructors. GetMacros then selects every builder whose key shares a bit with
 * the requested types, calls each one with the context's style, and wraps the results in one
 * composite bundle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Macro.Desktop
{
    public abstract class TypedMacroSourceBase : IMacroSource, IMacroSource<MacroContext>
    {
        private readonly ILog _log;
        private readonly Dictionary<MacroContextTypes, BundleBuilder> _typesMap = new Dictionary<MacroContextTypes, BundleBuilder>();

        protected delegate IMacroBundle BundleBuilder(IMacroKeyStyle style);

        protected TypedMacroSourceBase(ILog log)
        {
            _log = log ?? throw new ArgumentNullException("log");
        }

        protected Dictionary<MacroContextTypes, BundleBuilder> TypesMap => _typesMap;

        protected ILog Log => _log;

        public IMacroBundle GetMacros(MacroContext context)
        {
            return new CompositeMacroBundle(GetBundles(context));
        }

        private IEnumerable<IMacroBundle> GetBundles(MacroContext context)
        {
            return from builder in GetBuilders(context.Types) select builder(context.Style);
        }

        private IEnumerable<BundleBuilder> GetBuilders(MacroContextTypes types)
        {
            return from pair in TypesMap
                where Matches(types, pair.Key)
                select pair.Value;
        }

        private bool Matches(MacroContextTypes types, MacroContextTypes key)
        {
            // Any overlapping bit counts as a match. If the ProtocolName and ResultsPackage bits
            // are both set, both entries match. If types is zero, nothing matches and the
            // composite is empty.
            return (types & key) > 0;
        }

        protected BundleBuilder GetFixed(IEnumerable<IMacro> collection)
        {
            return style => new FixedMacroBundle(style, collection);
        }
    }
}
