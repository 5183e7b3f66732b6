/*
 * Notification methods that a caller invokes when the host opens or closes.
 */
namespace NormeRex.PlugIns.Interfaces
{
    public interface IHostStateManager
    {
        void OnOpened();
        void OnClosed();
    }
}
