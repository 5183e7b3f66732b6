/*
 * Top-level macro source that resolves three built-in sources from a dependency container and
 * appends whatever sources a subclass adds.
 */
using NormeRex.PlugIns;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Macro.Desktop
{
  public abstract class RootMacroSourceBase : CompositeMacroSource<MacroContext>, IRootMacroSource
  {
    private readonly IDependencyContainer container;

    protected RootMacroSourceBase(IDependencyContainer container)
    {
      this.container = container ?? throw new ArgumentNullException("container");
    }

    protected IDependencyContainer Container
    {
      get { return this.container; }
    }

    protected override IEnumerable<IMacroSource<MacroContext>> EnumerateSources()
    {
      // Built-in sources come first in the sequence, followed by the custom ones.
      return this.EnumerateBuiltinSources().Concat(this.EnumerateCustomSources());
    }

    /// <summary>
    /// As an iterator, this resolves each source from the container only when enumeration reaches
    /// it, and again on every enumeration.
    /// </summary>
    private IEnumerable<IMacroSource<MacroContext>> EnumerateBuiltinSources()
    {
      yield return this.Container.Resolve<ApplicationMacroSource>();
      yield return this.Container.Resolve<SecurityMacroSource>();
      yield return this.Container.Resolve<AssayDataMacroSource>();
    }

    /// <summary>
    /// Implementations must return a sequence rather than null, because Concat throws on a null
    /// argument.
    /// </summary>
    protected abstract IEnumerable<IMacroSource<MacroContext>> EnumerateCustomSources();
  }
}
