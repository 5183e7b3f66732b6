/*
 * Immutable outcome of an operation, with success, cancellation and message fixed at construction.
 * ContextMenuHandler reads IsSuccess first and checks IsCanceled only when the operation did not
 * succeed.
 */
namespace ContextMenuOperations
{
    internal class OperationResult
    {
        private readonly bool _isSuccess;
        private readonly bool _isCanceled;
        private readonly string _message;

        /// <summary>
        /// Protected, so outside code gets instances from the factories below or from subclasses
        /// such as FilePathResult.
        /// </summary>
        protected OperationResult(bool isSuccess, bool isCanceled, string message)
        {
            this._isSuccess = isSuccess;
            this._isCanceled = isCanceled;
            this._message = message;
        }

        /// <summary>
        /// Success is never cancelled.
        /// </summary>
        public static OperationResult CreateSuccess(string message)
        {
            return new OperationResult(true, false, message);
        }

        public static OperationResult CreateCanceled(string message)
        {
            return new OperationResult(false, true, message);
        }

        /// <summary>
        /// Failure differs from CreateCanceled only in the cancel flag, which decides whether the
        /// handler shows an error box or an information box.
        /// </summary>
        public static OperationResult CreateFailure(string message)
        {
            return new OperationResult(false, false, message);
        }

        public bool IsSuccess { get { return this._isSuccess; } }
        public bool IsCanceled { get { return this._isCanceled; } }
        public string Message { get { return this._message; } }
    }
}
