namespace ContextMenuOperations
{

    /// <summary>
    /// The result of asking the user to confirm an operation.
    /// </summary>
    internal class ConfirmationResult : OperationResult
    {

        /// <summary>
        /// Creates a new instance of <see cref="ConfirmationResult"/>.
        /// </summary>
        /// <param name="isConfirmed">If <c>true</c> then the user confirmed the operation.</param>
        public ConfirmationResult(bool isConfirmed)
            : base(isConfirmed, !isConfirmed, EmptyMessageHolder.EmptyMessage)
        {
        }

    }

}
