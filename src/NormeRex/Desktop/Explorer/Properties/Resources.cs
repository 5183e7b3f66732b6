namespace NormeRex.Desktop.Explorer.Properties
{
    /// <summary>
    /// The Explorer's texts.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Given in place of a preview file when an assay package cannot be unpacked.
        /// </summary>
        internal static string UnableExtractPreviewFile
        {
            get { return "Unable to extract the preview file."; }
        }
    }
}
