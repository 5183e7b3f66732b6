namespace ContextMenuOperations
{
    internal static class NotificationOptionsHolder
    {
        /// <summary>
        /// The options of the operations' notifications: the service's defaults.
        /// </summary>
        internal static NormeRex.PlugIns.Notifications.NotificationOptions DefaultOptions;
    }
}
