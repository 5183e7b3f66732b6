/*
 * Declares a disposable service that shows notifications using default options, which a caller may
 * replace for one call; Show returns only a disposable, while ShowPuppet returns a controller for
 * later changes.
 */
using System;

namespace NormeRex.PlugIns.Notifications
{
    public interface INotificationService : IDisposable
    {
        NotificationOptions DefaultOptions { get; }

        IDisposable Show(
            string content,
            string header = "NormeRex",
            NotificationType type = NotificationType.Information,
            NotificationOptions overrideOptions = null);

        INotificationController ShowPuppet(
            string content,
            string header = "NormeRex",
            NotificationType type = NotificationType.Information,
            NotificationOptions overrideOptions = null);
    }
}
