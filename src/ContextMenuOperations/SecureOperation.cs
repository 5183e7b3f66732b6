using System;
using System.IO;
using System.Threading.Tasks;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;

namespace ContextMenuOperations
{
    /// <summary>
    /// The steps every secure file operation takes: log in, check that the user may perform the
    /// operation, let the operation prepare (confirm, pick a name), run it through the protected
    /// file operations (impersonated when the file lies in a protected folder), and record it in the
    /// audit trail. Only a successful operation is recorded.
    /// </summary>
    internal abstract class SecureOperation<TPrepareResult> : IAsyncLookup
        where TPrepareResult : OperationResult
    {
        private readonly ISecurityManagerClient _security;
        private readonly IProtectedFileOperations _protectedFileOperations;
        private readonly IMessageBoxManager _messageBoxManager;
        private readonly UserMessenger _userMessenger;
        private readonly ILog _log;

        protected SecureOperation(
            ISecurityManagerClient security,
            IProtectedFileOperations protectedFileOperations,
            IMessageBoxManager messageBoxManager,
            UserMessenger userMessenger,
            ILog log)
        {
            _security = security ?? throw new ArgumentNullException(nameof(security));
            _protectedFileOperations = protectedFileOperations ?? throw new ArgumentNullException(nameof(protectedFileOperations));
            _messageBoxManager = messageBoxManager ?? throw new ArgumentNullException(nameof(messageBoxManager));
            _userMessenger = userMessenger ?? throw new ArgumentNullException(nameof(userMessenger));
            _log = log ?? throw new ArgumentNullException(nameof(log));
        }

        protected ISecurityManagerClient Security => _security;
        protected IProtectedFileOperations ProtectedFileOperations => _protectedFileOperations;
        protected IMessageBoxManager MessageBoxManager => _messageBoxManager;
        protected UserMessenger UserMessenger => _userMessenger;
        protected ILog Log => _log;

        /// <summary>
        /// The operation the user must be authorised for; also the audit trail entry's type.
        /// </summary>
        protected abstract Operation SecurityOperation { get; }

        /// <summary>
        /// The operation's name in the log.
        /// </summary>
        protected abstract string OperationName { get; }

        /// <summary>
        /// Prepares the operation; a result that is not a success ends it (with its message, if any).
        /// </summary>
        protected abstract Task<TPrepareResult> LoadFileAsync(string filePath);

        /// <summary>
        /// Runs the operation on the canonical file path.
        /// </summary>
        protected abstract OperationResult ExecuteOperation(string filePath, TPrepareResult prepareResult);

        public async Task<OperationResult> LookupAsync(string targetPath)
        {
            var filePath = Path.GetFullPath(targetPath);
            Log.Debug($"Secure {OperationName} of {filePath} requested.");

            // A log-in that is cancelled or refused ends the operation silently.
            if (!await Security.LogIn())
            {
                return OperationResult.CreateCanceled(EmptyMessageHolder.EmptyMessage);
            }

            if (!Security.CanPerformOperation(SecurityOperation))
            {
                return OperationResult.CreateFailure("You do not have permission to perform this operation. Please contact your security administrator for further information.");
            }

            var prepareResult = await LoadFileAsync(filePath);
            if (!prepareResult.IsSuccess)
            {
                return prepareResult;
            }

            // Files in a protected folder are changed under its account; others directly.
            var result = ProtectedFileOperations.Execute(path => ExecuteOperation(path, prepareResult), filePath);
            if (result.IsSuccess)
            {
                Security.AddAuditTrailEntryOperation(SecurityOperation, result.Message);
            }
            return result;
        }
    }
}
