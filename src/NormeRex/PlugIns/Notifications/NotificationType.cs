/*
 * Lists the four kinds a notification can be shown as.
 */
namespace NormeRex.PlugIns.Notifications
{
    public enum NotificationType
    {
        Information,
        Warning,
        Error,
        Success
    }
}
