/*
 * Selectables carrying a string value, or a typed one in the generic form.
 */
using System;

namespace NormeRex.PlugIns.PropertyGrid
{
    public interface ISelectableValue : ISelectableBase, IEquatable<ISelectableValue>
    {
        string Value { get; }
    }

    public interface ISelectableValue<T> : ISelectableBase, IEquatable<ISelectableValue<T>>
    {
        T Value { get; }
    }
}
