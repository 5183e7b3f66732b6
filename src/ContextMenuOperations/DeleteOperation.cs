/*
 * Asks the user to confirm deleting one file, then deletes it, tells the Windows shell that the
 * item is gone, and logs the deletion under the logged-in user's name. The ConfirmationResult
 * returned by LoadFileAsync is the type that ExecuteOperation receives.
 */
using NormeRex.Desktop.Security;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System;
using System.Diagnostics.CodeAnalysis;

namespace ContextMenuOperations
{
    /// <summary>
    /// Represents the delete context menu operation.
    /// </summary>
    internal class DeleteOperation : SecureOperation<ConfirmationResult>
    {

        public DeleteOperation(
            ISecurityManagerClient security,
            IProtectedFileOperations protectedFileOperations,
            NormeRex.PlugIns.Desktop.IMessageBoxManager messageBoxManager,
            UserMessenger userMessenger,
            ILog log)
            : base(security, protectedFileOperations, messageBoxManager, userMessenger, log)
        {
        }

        /// <summary>
        /// Identifies the operation.
        /// </summary>
        protected override Operation SecurityOperation => Operations.Delete;

        /// <summary>
        /// Gets a string that represents the operation.
        /// </summary>
        protected override string OperationName => "Delete";

        protected override async Task<ConfirmationResult> LoadFileAsync(string filePath)
        {
            var nl = Environment.NewLine;

            // The message box offers Yes, No and Cancel. Only Yes counts as confirmation, so No
            // and Cancel (or any other result) both produce a ConfirmationResult built from false.
            var result = MessageBoxManager.Show(
                $"Are you sure that you would like to delete the file:{nl}{nl}" +
                $"{Path.GetFileName(filePath)}{nl}{nl}" +
                $"and log this operation under your {Security.LoggedInUserName} account?{nl}{nl}" +
                $"The delete operation cannot be undone.",
                "Confirm", MessageBoxButton.YesNoCancel, MessageBoxImage.Question, null, PendingActionsHolder.PendingActions);

            return new ConfirmationResult(result == MessageBoxResult.Yes);
        }

        [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "Placeholder for future release")]
        protected override OperationResult ExecuteOperation(string filePath, ConfirmationResult prepareResult)
        {
            // The shell is notified only after File.Delete returns, so if the delete throws, no
            // notification or log entry is made.
            File.Delete(filePath);
            ShellNotifier.NotifyShell(filePath, ShellNotifier.ShellChangeEvent.ItemDeleted);
            Log.Info($"File {filePath} has been deleted successfully by {Security.LoggedInUserName}.", ErrorState.LastException);

            // The user-facing message shows only the file name, while the log line above records
            // the full path.
            return OperationResult.CreateSuccess($"The file {Path.GetFileName(filePath)} was deleted.");
        }

    }

}
