/*
 * Supplies this package's root macro source; the constructor hands the dependency container to the
 * base class, and the override contributes no custom macro sources of its own.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.PlugIns;

namespace App.PackageSignatures
{
    internal class MacroRootSource : NormeRex.Macro.Desktop.RootMacroSourceBase
    {
        public MacroRootSource(IDependencyContainer dependencyContainer)
            : base(dependencyContainer)
        { }

        protected override IEnumerable<NormeRex.Macro.IMacroSource<NormeRex.Macro.Desktop.MacroContext>> EnumerateCustomSources()
        {
            return Enumerable.Empty<NormeRex.Macro.IMacroSource<NormeRex.Macro.Desktop.MacroContext>>();
        }

    }
}
