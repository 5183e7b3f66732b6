/*
 * Host context that raises property-change events and resolves instances by type.
 */
using System;
using System.ComponentModel;

namespace NormeRex.PlugIns.PropertyGrid
{
    public interface IExternalContext
    {
        event EventHandler<PropertyChangedEventArgs> PropertyChanged;
        T Resolve<T>();
    }
}
