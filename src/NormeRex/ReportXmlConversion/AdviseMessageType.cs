namespace NormeRex.ReportXmlConversion
{
    /// <summary>
    /// Defines the types available to an advisory message.
    /// </summary>
    public enum AdviseMessageType
    {
        /// <summary>
        /// Does not specify a message type.
        /// </summary>
        Text,

        /// <summary>
        /// A notification message.
        /// </summary>
        Note,

        /// <summary>
        /// An informational message.
        /// </summary>
        Info,

        /// <summary>
        /// An warning message.
        /// </summary>
        Warning
    }
}
