namespace Reporting
{
    /// <summary>
    /// A log record with a success state and a description.
    /// </summary>
    internal class ResultRecord : AuditRecordBase
    {
        /// <summary>
        /// Gets or sets the data for the Success property.
        /// </summary>
        public string Success { get; set; }

        /// <summary>
        /// Gets or sets the data for the Description property.
        /// </summary>
        public string Description { get; set; }
    }
}
