/*
 * Declares a popup that raises Shown and Closed events and can be asked to close, either directly
 * or awaitably.
 */
using System.Threading.Tasks;

namespace NormeRex.PlugIns.Notifications
{
    /// <summary>Represents a popup.</summary>
    public interface IPopup
    {
        event PopupEventHandler Shown;

        event PopupEventHandler Closed;

        void Show();

        void RequestClose();

        Task RequestCloseAsync();
    }
}
