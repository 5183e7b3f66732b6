namespace NormeRex.PlugIns.Interfaces.Desktop
{
    /// <summary>
    /// Export interface with basic properties.
    /// </summary>
    public interface IExportReportData
    {
        /// <summary>
        /// Both paths are settable, so the plug-in may change them during export.
        /// </summary>
        string ReportPath { get; set; }
        string OutputFilePathBase { get; set; }
    }
}
