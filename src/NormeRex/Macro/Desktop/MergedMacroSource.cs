/*
 * Gathers a fixed list of macro sources into one composite that the CompositeMacroSource base
 * walks in the given order.
 */
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Macro.Desktop
{
  public class MergedMacroSource : CompositeMacroSource<MacroContext>, IMacroSource
  {
    private readonly IMacroSource[] sources;

    public MergedMacroSource(params IMacroSource[] sources) : this((IEnumerable<IMacroSource>)sources) { }

    public MergedMacroSource(IEnumerable<IMacroSource> sources)
    {
      // The input is copied into an array, so later changes to the caller's collection are not
      // seen; a null input throws.
      this.sources = (sources?.ToArray()) ?? throw new System.ArgumentNullException(nameof(sources));
    }

    private IMacroSource[] Sources => this.sources;

    protected override IEnumerable<IMacroSource<MacroContext>> EnumerateSources()
    {
      return this.Sources;
    }
  }
}
