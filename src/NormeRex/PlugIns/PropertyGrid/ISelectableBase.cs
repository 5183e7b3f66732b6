/*
 * Root of the selectable types: an Id and a display name, equatable with other selectables.
 */
using System;

namespace NormeRex.PlugIns.PropertyGrid
{
    public interface ISelectableBase : IEquatable<ISelectableBase>
    {
        string Id { get; }
        string DisplayName { get; }
    }
}
