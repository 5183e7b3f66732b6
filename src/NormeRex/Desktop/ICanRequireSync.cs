/*
 * Declares a contract for subscribing a location-sync callback that reports a bool, either
 * returned directly or produced later by an awaited Task.
 */
using NormeRex.Desktop;
using NormeRex.Desktop.Native;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Notifications;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;

namespace NormeRex.Desktop
{
    public interface ICanRequireSync
    {
        void SubscribeToLocationSync(Func<bool> onLocationSync);

        void SubscribeToLocationSync(Func<Task<bool>> onLocationSync);

    }
}
