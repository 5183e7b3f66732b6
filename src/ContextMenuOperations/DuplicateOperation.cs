/*
 * Duplicates a file into its own folder. It first proposes a free name such as "Copy of report"
 * and lets the user edit it in a dialog run through the injected dispatcher. The chosen name is
 * rebuilt into a full path using the source folder and extension, and that path is checked for
 * validity and for an existing file. ExecuteOperation then copies the file to that path, notifies
 * the shell that the item was created, and logs the copy.
 */
using NormeRex.Desktop.Security;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using System.IO;
using System.Threading.Tasks;
using System;

namespace ContextMenuOperations
{
    internal class DuplicateOperation : SecureOperation<FilePathResult>
    {

        public DuplicateOperation(
            ISecurityManagerClient security,
            IProtectedFileOperations protectedFileOperations,
            IMessageBoxManager messageBoxManager,
            UserMessenger userMessenger,
            IDispatcher dispatcher,
            ILog log)
            : base(security, protectedFileOperations, messageBoxManager, userMessenger, log)
        {
            // A null dispatcher fails construction at once, because the dialog cannot be shown
            // without it.
            Dispatcher = dispatcher ?? throw new ArgumentNullException(nameof(dispatcher));
        }

        /// <summary>
        /// Identifies the operation.
        /// </summary>
        protected override Operation SecurityOperation => Operations.Duplicate;

        /// <summary>
        /// Gets a string that represents the operation.
        /// </summary>
        protected override string OperationName => "Copy + Paste";

        private IDispatcher Dispatcher { get; }

        protected override async Task<FilePathResult> LoadFileAsync(string filePath)
        {
            var targetName = CreateDefaultTargetName(filePath);

            var dialogResult = await ShowDialogAsync(targetName);
            // A canceled or closed dialog is passed back unchanged, and no path is built or
            // validated.
            if (!dialogResult.IsSuccess) { return dialogResult; }

            // The dialog result carries only the name the user typed. For C:\docs\report.pdf,
            // typing "Copy of report" gives C:\docs\Copy of report.pdf. Typing "x.pdf" gives
            // x.pdf.pdf, because the source extension is always appended.
            var targetFilePath = CreateTargetFilePath(filePath, dialogResult.TargetFilePath);

            // The existence check is repeated here because the user may have typed a name that is
            // already taken, or a file may have appeared since the default name was chosen.
            return ValidateTargetFilePath(targetFilePath, out var errorMessage)
                ? FilePathResult.CreateSuccess(targetFilePath)
                : FilePathResult.CreateCanceled($"{errorMessage} The operation has been cancelled.");
        }

        private string CreateDefaultTargetName(string filePath)
        {
            var directory = Path.GetDirectoryName(filePath);
            var name = Path.GetFileNameWithoutExtension(filePath);
            var ext = Path.GetExtension(filePath);

            // For report.pdf, the loop tries "Copy of report", then "Copy (1) of report", then
            // "Copy (2) of report", and so on. It stops at the first name whose .pdf path does not
            // exist and returns that name without its extension.
            var i = 0;
            string targetName;

            do
            {
                targetName = CreateTargetName(i);
                i++;
            }
            while (File.Exists(CreateFilePath(targetName)));

            return targetName;

            string CreateTargetName(int index)
            {
                var suffix = index != 0 ? $" ({index})" : "";
                return $"Copy{suffix} of {name}";
            }

            string CreateFilePath(string candidateName) => Path.Combine(directory, $"{candidateName}{ext}");
        }

        private async Task<FilePathResult> ShowDialogAsync(string fileName)
        {
            return await Dispatcher.BeginInvoke<string, FilePathResult>(ShowDialog, fileName);
        }

        /// <summary>
        /// ShowDialog returns a nullable bool, so only an explicit true counts as success. The
        /// FileName read back from the dialog after it closes holds the user's edited name.
        /// </summary>
        private static FilePathResult ShowDialog(string fileName)
        {
            var dlg = new NormeRex.Desktop.Security.ContextMenu.DuplicateDialog { FileName = fileName };
            return new FilePathResult(dlg.ShowDialog() == true, dlg.FileName, EmptyMessageHolder.EmptyMessage);
        }

        private string CreateTargetFilePath(string sourceFilePath, string targetName)
        {
            var directory = Path.GetDirectoryName(sourceFilePath);
            var ext = Path.GetExtension(sourceFilePath);
            return Path.Combine(directory, $"{targetName}{ext}");
        }

        private bool ValidateTargetFilePath(string filePath, out string errorMessage)
        {
            // The path is validated first, and the existence check runs only when the path is
            // valid. Either way, errorMessage comes from whichever check ran last.
            if (ValidateTargetPath(filePath, out errorMessage))
            {
                return ValidateTargetFileDoesNotExist(filePath, out errorMessage);
            }

            return false;
        }

        private bool ValidateTargetPath(string filePath, out string errorMessage)
        {
            return NormeRex.Common.FilePathHelper.TryValidateFilePath(filePath, false, true, out errorMessage);
        }

        private bool ValidateTargetFileDoesNotExist(string filePath, out string errorMessage)
        {
            if (File.Exists(filePath))
            {
                errorMessage = $"There is already a file named {Path.GetFileName(filePath)}.";
                return false;
            }
            else
            {
                // On success the message is null, so callers should rely on the return value.
                errorMessage = null;
                return true;
            }
        }

        /// <summary>
        /// Executes the operation.
        /// </summary>
        /// <param name="filePath">The canonical file path to operate on.</param>
        /// <param name="prepareResult">The result of the prepare operation.</param>
        /// <returns>An operation result that describes the status of operation.</returns>
        protected override OperationResult ExecuteOperation(string filePath, FilePathResult prepareResult)
        {
            // This File.Copy overload does not overwrite, so it throws if a file reached the
            // target path after validation.
            File.Copy(filePath, prepareResult.TargetFilePath);
            ShellNotifier.NotifyShell(prepareResult.TargetFilePath, ShellNotifier.ShellChangeEvent.ItemCreated);
            Log.Info($"File {filePath} has been copied to {prepareResult.TargetFilePath} successfully by {Security.LoggedInUserName}.", ErrorState.LastException);

            return OperationResult.CreateSuccess($"The file {Path.GetFileName(filePath)} was duplicated to {Path.GetFileName(prepareResult.TargetFilePath)}");

        }

    }

}
