/*
 * Declares a disposable handle to a shown popup whose message, header and type can be changed, and
 * which can then be completed.
 */
using System;

namespace NormeRex.PlugIns.Notifications
{
    public interface INotificationController : IDisposable
    {
        IPopup Popup { get; }

        void UpdateMessage(string content, string header = null);

        void ChangeType(NotificationType type);

        void Complete(string content = "", string header = null, NotificationType? type = null, bool skipDelay = false);
    }
}
