namespace NormeRex.Desktop.QuickProtocolEditor.Core
{
    /// <summary>
    /// Sources the editor's debug entries are marked with.
    /// </summary>
    internal static class LogTags
    {
        /// <summary>
        /// Entries caused by the user's own edits.
        /// </summary>
        internal const string User = "User";
    }
}
