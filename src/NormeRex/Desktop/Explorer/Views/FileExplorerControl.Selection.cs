namespace NormeRex.Desktop.Explorer.Views
{
    public partial class FileExplorerControl
    {
        /// <summary>
        /// Whether an item of the file view is selected.
        /// </summary>
        public bool HasSelectedItem
        {
            get { return fileView.SelectedCount > 0; }
        }
    }

    /// <summary>
    /// The exception passed along with debug messages (none).
    /// </summary>
    internal static class ExceptionHolder
    {
        public static System.Exception Failure;
    }
}
