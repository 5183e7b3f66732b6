namespace NormeRex.PlugIns.Scripts
{
    /// <summary>
    /// Interface that represents a read only report
    /// </summary>
    public interface IReadOnlyReport
    {
        /// <summary>
        /// Gets the default Xml namespace required to interact with the <see cref="ReportWrapper">Report</see>.
        /// </summary>
        string XmlDefaultNamespace { get; }

        /// <summary>
        /// Gets the Xml string of the report.
        /// </summary>
        string Xml { get; }
    }
}
