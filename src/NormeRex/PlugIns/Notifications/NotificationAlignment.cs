/*
 * Lists the four corners a notification can be aligned to.
 */
namespace NormeRex.PlugIns.Notifications
{
    public enum NotificationAlignment
    {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }
}
