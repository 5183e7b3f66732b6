/*
 * Binding that groups several child bindings into one read-only ordered list.
 */
using System.Collections.Generic;

namespace NormeRex.PlugIns.PropertyGrid
{
    public interface ICompositeBinding : IBindingSourceBase
    {
        IReadOnlyList<IBindingSourceBase> Bindings { get; }
    }
}
