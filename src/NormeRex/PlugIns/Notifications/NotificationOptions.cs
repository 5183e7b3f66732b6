/*
 * Holds notification settings, defaulting to a three-second fade-out delay, top-right alignment
 * and a close button.
 */
using System;

namespace NormeRex.PlugIns.Notifications
{
    public class NotificationOptions
    {
        public TimeSpan FadeOutDelay { get; set; } = TimeSpan.FromSeconds(3);

        public NotificationAlignment Alignment { get; set; } = NotificationAlignment.TopRight;

        public bool HasCloseButton { get; set; } = true;
    }
}
