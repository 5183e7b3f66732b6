/*
 * Supplies custom macro sources to the base root source, resolving each one from the dependency
 * container passed to the constructor.
 */
using NormeRex.Macro;
using NormeRex.Macro.Desktop;

using NormeRex.PlugIns;
using NormeRex.PlugIns.Desktop;

using System.Collections.Generic;

namespace ImportWizard
{
  class DesktopMacroSource : RootMacroSourceBase
  {
    public DesktopMacroSource(IDependencyContainer container) : base(container)
    {
    }

    /// <summary>
    /// This is an iterator, so each enumeration asks the container again, and the assay package
    /// source always comes before the metadata source.
    /// </summary>
    protected override IEnumerable<IMacroSource<MacroContext>> EnumerateCustomSources()
    {
      yield return Container.Resolve<AssayPackageMacroSource>();
      yield return Container.Resolve<MetadataMacroSource>();
    }
  }
}
