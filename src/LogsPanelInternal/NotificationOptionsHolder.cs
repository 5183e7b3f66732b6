namespace LogsPanelInternal
{
  internal sealed class NotificationOptionsHolder
  {
    /// <summary>
    /// Options passed to the notifications the log tabs show; unset, the service's defaults apply.
    /// </summary>
    internal static NormeRex.PlugIns.Notifications.NotificationOptions Options;
  }
}
