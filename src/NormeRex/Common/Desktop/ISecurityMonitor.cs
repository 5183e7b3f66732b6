/*
 * Declares a contract for adding log-out monitoring to a WPF Window.
 */
using System.Windows;

namespace NormeRex.Common.Desktop
{
    public interface ISecurityMonitor
    {
        void AddLogOutMonitoringForWindow(Window window);
    }
}
