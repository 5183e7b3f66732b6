using System;

namespace NormeRex.PlugIns.Saam
{
    /// <summary>
    /// Contains the required fields to save a SAAM's information
    /// </summary>
    [Serializable]
    public class PluginSaamMessageInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PluginSaamMessageInfo"/> class.
        /// </summary>
        /// <param name="messageInfo">The message information.</param>
        /// <param name="message">The message.</param>
        /// <param name="type">The type.</param>
        /// <param name="canSuppress">if set to <c>true</c> [can suppress].</param>
        /// <param name="shouldRaiseLogView">if set to <c>true</c> [should raise log view].</param>
        /// <param name="helpTopicId">The help topic identifier.</param>
        public PluginSaamMessageInfo(
            NotificationKind messageInfo,
            string message,
            SaamMessageType type,
            bool canSuppress = true,
            bool shouldRaiseLogView = true,
            string helpTopicId = "")
        {
            // Only the nullable settable members stay unset here; UTransformIndex and ReportIndex
            // remain null until assigned, and PropertyName stays null.
            Type = type;
            // MessageInfo is stored without a null check, unlike SaamSettings, so a null kind is
            // accepted and only fails where a consumer reads it.
            MessageInfo = messageInfo;
            CanSuppress = canSuppress;
            Message = message;
            // ShouldRaiseLogView and HelpTopicId keep settable accessors, so the constructor
            // values are only defaults; Type, MessageInfo, Message and CanSuppress are fixed after
            // construction.
            ShouldRaiseLogView = shouldRaiseLogView;
            // The help topic defaults to an empty string rather than null.
            HelpTopicId = helpTopicId;
        }

        /// <summary>
        /// The type of message to display (error, warning, etc).
        /// </summary>
        public SaamMessageType Type { get; }

        /// <summary>
        /// Contains information about the notification message.
        /// </summary>
        public NotificationKind MessageInfo { get; }

        /// <summary>
        /// Message to display to the user.
        /// </summary>
        public string Message { get; }

        /// <summary>
        /// If true, the notification can be suppressed by the user.
        /// </summary>
        public bool CanSuppress { get; }

        /// <summary>
        /// By default, error SAAMs will display a link to open the Log view. Set to false to override this behavior.
        /// </summary>
        public bool ShouldRaiseLogView { get; set; }

        /// <summary>
        /// The help topic to invoke when the user clicks the 'help' icon in the notification.
        /// </summary>
        public string HelpTopicId { get; set; }

        /// <summary>
        /// Report Transform Index applies only to Continuous cards when multiple report transforms are available.
        /// </summary>
        public int? UTransformIndex { get; set; }

        /// <summary>
        /// Gets or sets the index of the report.
        /// </summary>
        /// <value>The index of the report.</value>
        public int? ReportIndex { get; set; }

        /// <summary>
        /// Gets or sets the name of the property.
        /// </summary>
        /// <value>The name of the property.</value>
        public string PropertyName { get; set; }
    }
}
