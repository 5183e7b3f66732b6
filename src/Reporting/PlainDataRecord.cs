namespace Reporting
{
    /// <summary>
    /// A log record carrying plain data.
    /// </summary>
    internal class PlainDataRecord : AuditRecordBase
    {
        /// <summary>
        /// Gets or sets the data for the Data property.
        /// </summary>
        public string Data { get; set; }
    }
}
