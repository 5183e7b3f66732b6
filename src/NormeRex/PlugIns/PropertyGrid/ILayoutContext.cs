/*
 * External context that also lists sample types, as selectable items, and sample names.
 */
using System.Collections.Generic;

namespace NormeRex.PlugIns.PropertyGrid
{
    public interface ILayoutContext : IExternalContext
    {
        IEnumerable<ISelectableItem> SampleTypes { get; }
        IEnumerable<string> SampleNames { get; }
    }
}
