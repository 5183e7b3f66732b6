namespace ImportWizard
{
    /// <summary>
    /// Process-wide static slot for the options notices are shown with (as the holders in
    /// Dependencies.cs). DefaultNotificationOptions stays null until it is assigned, and a null
    /// leaves the notification service to its own default options.
    /// </summary>
    sealed class NotificationOptionsHolder
    {
        internal static NormeRex.PlugIns.Notifications.NotificationOptions DefaultNotificationOptions;
    }
}
