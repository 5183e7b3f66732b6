/*
 * Lets an editor control observe property changes of a host-supplied context.
 */
using System.ComponentModel;

namespace NormeRex.PlugIns.Interfaces.Desktop
{
    public interface IExternalContext
    {
        event System.EventHandler<PropertyChangedEventArgs> PropertyChanged;
    }
}
