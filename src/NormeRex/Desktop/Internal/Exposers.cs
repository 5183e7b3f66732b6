/*
 * Provides a static slot for a fallback WPF dispatcher, and a helper that casts any object to
 * DispatcherObject or yields null.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;

namespace NormeRex.Desktop.Internal
{
    internal sealed class DispatcherHolder
    {
        internal static Dispatcher FallbackDispatcher;
    }

    internal sealed class DispatcherObjectHelper
    {
        internal static DispatcherObject AsDispatcherObject(object value) =>
            value as DispatcherObject;
    }
}
