namespace ContextMenuOperations
{
    internal static class EmptyMessageHolder
    {
        /// <summary>
        /// The message of a result that shows nothing to the user.
        /// </summary>
        internal static readonly string EmptyMessage = string.Empty;
    }
}
