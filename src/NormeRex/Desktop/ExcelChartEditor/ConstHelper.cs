namespace NormeRex.Desktop.ExcelChartEditor
{
    /// <summary>
    /// Constants of the chart appearance editor.
    /// </summary>
    internal static class ConstHelper
    {
        /// <summary>
        /// The area the editor's log entries are marked with.
        /// </summary>
        internal const string LoggerCatalogName = MainWindow.ApplicationName;
    }
}
