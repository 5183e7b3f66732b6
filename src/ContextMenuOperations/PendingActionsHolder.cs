namespace ContextMenuOperations
{
    internal static class PendingActionsHolder
    {
        /// <summary>
        /// The hyperlink actions of the operations' message boxes: none.
        /// </summary>
        internal static System.Action[] PendingActions;
    }
}
