/*
 * Contract for registering a window, passed as object, with a monitor.
 */
namespace NormeRex.PlugIns.Desktop
{
    public interface ISecurityMonitor
    {
        void Register(object window);
    }
}
