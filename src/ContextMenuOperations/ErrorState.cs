namespace ContextMenuOperations
{
    internal static class ErrorState
    {
        /// <summary>
        /// The exception passed with the operations' information and debug log entries: none.
        /// </summary>
        internal static System.Exception LastException;
    }
}
