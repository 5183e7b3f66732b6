namespace Reporting
{
    using System.ComponentModel;

    /// <summary>
    /// An entry in the log file.
    /// </summary>
    internal abstract class AuditRecordBase
    {
        /// <summary>
        /// Gets or sets timestamp of the log entry.
        /// </summary>
        [Description("Date/Time")]
        public string TimeStamp { get; set; }

        /// <summary>
        /// Gets or sets the name of the user responsible for the operation.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets the type of log entry.
        /// </summary>
        public string Type { get; set; }
    }
}
