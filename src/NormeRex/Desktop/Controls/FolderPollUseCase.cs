namespace NormeRex.Desktop.Controls
{
    /// <summary>
    ///     The predefined folder polling use cases.
    /// </summary>
    public enum FolderPollUseCase
    {
        /// <summary>
        /// The numeric values are explicit, so reordering members does not change stored values.
        /// </summary>
        LaunchImport = 0,
        LaunchImportCalculate = 1,
        LaunchImportPDF = 2,
        LaunchImportXLSX = 3,
        LaunchImportDOCX = 4,
        LaunchImportPrint = 5,
        Advanced = 6
    }
}
