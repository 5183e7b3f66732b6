/*
 * Shows messages to the user in two ways: modal message boxes through the message box manager, and
 * notifications titled "Secure Operation" through the notification service. Every message box has
 * a single OK button. Error boxes use the Warning icon and information boxes use the Information
 * icon, and both pass the same pending-actions value.
 */
using System.Windows;

namespace ContextMenuOperations
{
    using NormeRex.PlugIns.Desktop;
    using NormeRex.PlugIns.Notifications;
    using System;

    internal class UserMessenger
    {
        private const string NotificationTitle = "Secure Operation";

        private readonly IMessageBoxManager _messageBoxManager;
        private readonly INotificationService _notificationService;

        public UserMessenger(IMessageBoxManager messageBoxManager, INotificationService notificationService)
        {
            // Both dependencies are required. A null argument throws ArgumentNullException here,
            // so the display methods do no null checks of their own.
            this._messageBoxManager = messageBoxManager != null ? messageBoxManager : throw new System.ArgumentNullException("messageBoxManager");
            this._notificationService = notificationService ?? throw new System.ArgumentNullException("notificationService");
        }

        private IMessageBoxManager MessageBoxManager { get { return this._messageBoxManager; } }

         private INotificationService NotificationService { get { return this._notificationService; } }

        public void ShowInformation(string message, string caption)
        {
            var result = MessageBoxManager.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Information, null, PendingActionsHolder.PendingActions);
        }

        public void ShowError(string message)
        {
            // Uses "Error" as the default caption for the one-argument overload.
            ShowError(message, "Error");
        }

        public void ShowError(string message, string caption)
        {
            var result = MessageBoxManager.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Warning, null, PendingActionsHolder.PendingActions);
        }

        public void NotifyInformation(string message)
        {
            // A successful operation ends in a non-modal Success notification rather than a
            // message box.
            var notification = NotificationService.Show(message, NotificationTitle, NotificationType.Success, NotificationOptionsHolder.DefaultOptions);
        }

        public void NotifyError(string message)
        {
            // Same as NotifyInformation but with the Warning notification type.
            var notification = NotificationService.Show(message, NotificationTitle, NotificationType.Warning, NotificationOptionsHolder.DefaultOptions);
        }
    }
}
