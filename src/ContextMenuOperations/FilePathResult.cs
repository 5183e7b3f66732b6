/*
 * Operation result that also carries a target file path. Its constructor sets the cancel flag to
 * the opposite of success, so every failed FilePathResult counts as cancelled.
 */
namespace ContextMenuOperations
{
    internal  class FilePathResult : OperationResult
    {
        private readonly string _targetFilePath;

        public FilePathResult(bool isSuccess, string targetFilePath, string message)
        : base(isSuccess, !isSuccess, message)
        {
            _targetFilePath = targetFilePath;
        }
        public static FilePathResult CreateSuccess(string targetFilePath)
        {
            return new FilePathResult(true, targetFilePath, EmptyMessageHolder.EmptyMessage);
        }
        public static FilePathResult CreateCanceled(string message)
        {
            // A cancelled result has no path, so TargetFilePath returns null.
            return new FilePathResult(false, null, message);
        }
        public string TargetFilePath
        {
            get { return this._targetFilePath; }
        }
    }
}
