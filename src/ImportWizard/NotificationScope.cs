/*
 * Shows a notification through ShowPuppet only when asked to, keeps its controller, and lets
 * callers run actions against that controller without checking whether anything was shown.
 */
namespace ImportWizard
{
    using System;
    using NormeRex.PlugIns.Notifications;

    internal class NotificationScope
    {
        private readonly INotificationController _controller;

        public NotificationScope(INotificationService notificationService, string title, string message, bool show)
        {
            if (show)
            {
                _controller = notificationService.ShowPuppet(title, message);
            }
        }

        public void WithController(Action<INotificationController> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            // When show was false there is no controller, so the action is skipped without error.
            if (_controller != null)
            {
                action(_controller);
            }
        }
    }
}
