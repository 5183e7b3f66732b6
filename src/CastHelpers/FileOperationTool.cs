/*
 * Runs as a small command-line helper that deletes or duplicates one file under the security
 * manager's control. Main checks for exactly two arguments and that enhanced security is enabled,
 * then sends the path to DeleteFile or DuplicateFile. Each of those pairs an action with a confirm
 * step and passes both to GenericOperation. GenericOperation logs in, checks permission, runs the
 * confirm step to get the action's parameter, runs the action (impersonated when the path lies
 * under the user data folder) and then writes an audit trail entry. Shell notifications let open
 * folder views see created or deleted files.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using NormeRex.Common;
using NormeRex.Desktop.Security;
using NormeRex.Desktop.Security.ContextMenu;
using NormeRex.Desktop.Security.SecureFileOp;
using NormeRex.PlugIns.Interfaces.Security;
using NormeRex.PlugIns;
using NormeRex.Security.Common;

namespace CastHelpers {
    internal static class FileOperationTool {
        /// <summary>
        /// Set once in Main. GenericOperation, InputDeleteConfirm and UserDataFolder dereference
        /// it, so calling them before Main assigns it throws a NullReferenceException.
        /// </summary>
        private static ISecurityManagerClient securityMan;
        /// <summary>
        /// Shell event ids and flags for SHChangeNotify. SHCNF_PATHW marks the item pointers as
        /// Unicode path strings, and SHCNF_FLUSH makes the call return only after the notification
        /// is handled.
        /// </summary>
        private const int SHCNE_RENAMEITEM = 1;
        private const int SHCNF_PATHW = 5;
        private const int SHCNE_DELETE = 4;
        private const int SHCNE_CREATE = 2;
        private const int SHCNF_FLUSH = 4096;

        [DllImport("shell32.dll")]
        private static extern void SHChangeNotify(int wEventId, int uFlags, IntPtr dwItem1, IntPtr dwItem2);

        /// <summary>
        /// The WPF dialogs and message boxes shown below need a single-threaded apartment.
        /// </summary>
        [STAThread]
        private static void Main(string[] args) {
            try {
                // Expects an operation switch and a file path, for example /delete C:\data\a.txt;
                // any other count shows an error and ends.
                if (args.Length != 2) {
                    Exit("This tool has been launched with the wrong number of arguments.", "Error", true);
                    return;
                }
                // Created before the switch is parsed, so when security is disabled every switch
                // is refused, even an unknown one.
                securityMan = SecurityManagerClient.CreateDefaultSecurityManagerClient(false, true);
                if (!securityMan.IsEnabled) {
                    Exit("Enhanced Security is not in use so no operation will be performed.", "Error", true);
                    return;
                }
                // Only the switch is lower-cased, so /DELETE also matches; the path in args[1] is
                // used as given.
                string arg = args[0].ToLower();
                if (arg == "/delete") {
                    DeleteFile(args[1]);
                }
                else if (arg == "/duplicate") {
                    DuplicateFile(args[1]);
                }
                else {
                    Exit(string.Format("Argument not supported {0}", args[0]), "Error", true);
                    return;
                }
            }
            catch (Exception e) {
                // Exceptions from either operation end up here and are shown with their stack
                // trace, including the InvalidProgramException raised after a failed login.
                Exit(string.Format("{0}\r\n{1}", e.Message, e.StackTrace), "Error", true, e);
            }
        }

        /// <summary>
        /// The confirm step for delete only asks Yes/No/Cancel and hands back the same path
        /// unchanged.
        /// </summary>
        private static void DeleteFile(string filePath) {
            // The function that is called by the operation.  Needs to be wrapped in try/catch.
            Func<string, string> operation = f => {
                                                 File.Delete(f);
                                                 // Tells the shell the file is gone so folder views
                                                 // refresh.
                                                 NotifyShellFileNameChanged(filePath, SHCNE_DELETE);
                                                 return $"The file {f} was deleted";
                                             };
            // The function that allows you to modify the filename and perform early checks before it gets used by the operation.
            FileParameterSelector<string> confirm = InputDeleteConfirm;
            GenericOperation(Operations.Delete, filePath, operation, confirm);
        }

        /// <summary>
        /// Item1 is the source path and Item2 the destination chosen in InputDuplicateConfirm.
        /// File.Copy without overwrite throws if the destination exists; GenericOperation catches
        /// and logs that.
        /// </summary>
        private static string DuplicateFileAction(Tuple<string, string> opParameters) {
            File.Copy(opParameters.Item1, opParameters.Item2);
            NotifyShellFileNameChanged(opParameters.Item2, SHCNE_CREATE);
            return $"The file {opParameters.Item1} was duplicated to {opParameters.Item2}";
        }

        /// <summary>
        /// Proposes a free "Copy of" name, lets the user edit it, and rejects names that contain
        /// invalid characters or already exist. Only the name without its extension is edited and
        /// the original extension is always re-added, so entering report.bak for a.txt gives
        /// report.bak.txt.
        /// </summary>
        private static bool InputDuplicateConfirm(string filePath, out Tuple<string, string> opParameters) {
            string newFilePath = GetUniqueFileName(filePath);
            string newFileName = Path.GetFileNameWithoutExtension(newFilePath);
            string destFolder = Path.GetDirectoryName(filePath);
            string ext = Path.GetExtension(filePath);
            // Assigned first so every false return leaves the out parameter null.
            opParameters = null;
            // Get the new name.
            if (!InputFileName(ref newFileName)) {
                Logger.Write.Debug("The operation has been cancelled.");
                return false;
            }
            // Check the new name.
            if (newFileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) {
                // Exit only shows a message. After this false return, GenericOperation shows its
                // own cancelled message as well.
                Exit("The new filename contains invalid characters. The operation has been cancelled.", "Cancelled");
                return false;
            }
            // Check to see if the file exists.
            newFilePath = Path.Combine(destFolder, newFileName + ext);
            if (File.Exists(newFilePath)) {
                Exit(string.Format("There is already a file named {0}. The operation has been cancelled.", newFileName), "Cancelled");
                return false;
            }
            opParameters = new Tuple<string, string>(filePath, newFilePath);
            return true;
        }

        private static void DuplicateFile(string filePath) {
            // The function that is called by the operation.  Needs to be wrapped in try/catch.
            Func<Tuple<string, string>, string> operation = DuplicateFileAction;
            // The function that allows you to modify the filename and perform early checks before it gets used by the operation.
            FileParameterSelector<Tuple<string, string>> confirm = InputDuplicateConfirm;
            bool success = GenericOperation(Operations.Duplicate, filePath, operation, confirm);
        }

        /// <summary>
        /// Any dialog result other than true counts as cancel and leaves filename unchanged.
        /// </summary>
        private static bool InputFileName(ref string filename) {
            var dlg = new DuplicateDialog {FileName = filename};
            if (dlg.ShowDialog() != true) {
                return false;
            }
            filename = dlg.FileName;
            return true;
        }

        /// <summary>
        /// Only an explicit Yes continues; No and Cancel both refuse. The message reads
        /// LoggedInUserName, so this must run after LogIn.
        /// </summary>
        private static bool InputDeleteConfirm(string filePath, out string filename) {
            filename = filePath;
            return MessageBox.Show($"Are you sure that you would like to delete the file:\r\n\r\n{Path.GetFileName(filePath)}\r\n\r\nand log this operation under your {securityMan.LoggedInUserName} account?\r\n\r\nThe delete operation cannot be undone.", "Confirm", MessageBoxButton.YesNoCancel, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Copies the path into unmanaged UTF-16 memory for the shell call and frees it afterwards.
        /// The flush flag keeps the call from returning while the notification still needs the
        /// buffer.
        /// </summary>
        private static void NotifyShellFileNameChanged(string fileName, int flags) {
            IntPtr ptr = Marshal.StringToHGlobalUni(fileName);
            SHChangeNotify(flags, SHCNF_FLUSH | SHCNF_PATHW, ptr, IntPtr.Zero);
            Marshal.FreeHGlobal(ptr);
        }

        /// <summary>
        /// Confirm step: returns false to cancel, or true together with the parameter the operation
        /// will receive.
        /// </summary>
        private delegate bool FileParameterSelector<TOpParam>(string filePath, out TOpParam operationParameter);

        /// <summary>
        /// Steps run in this order: login, permission check, confirmation, action, audit. Returns
        /// true only when the action ran without throwing. A failed action is logged, not rethrown,
        /// and gets no audit entry.
        /// </summary>
        private static bool GenericOperation<TOpParam>(
            Operation op,
            string filePath,
            Func<TOpParam, string> operation,
            FileParameterSelector<TOpParam> confirm) {
            if (operation == null) {
                throw new ArgumentNullException(nameof(operation));
            }
            if (confirm == null) {
                throw new ArgumentNullException(nameof(confirm));
            }
            // Login.
            try {
                // The login task is waited on synchronously; a false result ends the operation
                // with no message.
                if (!securityMan.LogIn().GetAwaiter().GetResult()) {
                    return false;
                }
            }
            catch (Exception ex) {
                // This one message is turned into an InvalidProgramException that keeps the
                // original as its inner exception. Any other exception is rethrown unchanged.
                if (ex.Message.Contains("cannot be made because the running process does not belong to the Administrator role and the file is located in a protected folder.")) {
                    throw new InvalidProgramException("The legacy manifest file SecureFileOp.manifest.exe is missing", ex);
                }
                throw;
            }
            
            // Verify.
            if (!securityMan.CanPerformOperation(op, true)) {
                // A denied permission check shows a message and stops before any confirmation
                // dialog.
                Exit("You do not have permission to perform this operation. Please contact your security administrator for further information.", "Information");
                return false;
            }
            // Get confirmation and parameters.
            TOpParam opParameter;
            if (!confirm(filePath, out opParameter)) {
                Exit("The operation was cancelled.", "Information");
                return false;
            }

            bool success;
            // Set inside the lambda below to the action's result text, so it can be logged and
            // audited afterwards.
            string description = "";
            // Execute operation and handle errors.
            Func<TOpParam, bool> func = parameters => {
                                            try {
                                                description = operation(parameters);
                                                return true;
                                            }
                                            catch (Exception exception) {
                                                Logger.Write.Error("Security operation failed.", exception);
                                                return false;
                                            }
                                        };
            // Paths under the resolved user data folder are handled while impersonating a fixed
            // account; other paths run as the current user.
            if (!IsInUserSettingFolder(filePath)) {
                success = func(opParameter);
            }
            else { 
                // Impersonate returns an object, so the wrapper's bool result is cast back.
                success = (bool)new ImpersonationAssayData(new ImpersonationAccount("ProtectedDataUser", "<password>")).Impersonate(func, opParameter);
            }
            if (!success) {
                return false;
            }
            Logger.Write.Debug(description);
            // Record the action in the audit trail.
            securityMan.AddAuditTrailEntryOperation($"{op.Def} {op.Op}", description);

            return true;
        }

        /// <summary>
        /// Uses the resolved root folder, or the default setting when that is null. Returns null
        /// when the value is the "&lt;UserDefault&gt;" marker, which turns off impersonation.
        /// </summary>
        private static string UserDataFolder()
        {
            string apmFolder = securityMan.GetResolvedRootFolder() ?? EnhancedSecuritySettings.DefaultUsersDataFolder;

            if (!apmFolder.Equals("<UserDefault>", StringComparison.Ordinal))
            {
                return apmFolder;
            }

            return null;
        }

        private static bool IsInUserSettingFolder(string filePath)
        {
            string apmFolder = UserDataFolder();
            // Case-insensitive prefix test on the raw strings: with folder C:\Data, both
            // C:\data\x.txt and C:\DataOld\x.txt match.
            if (!string.IsNullOrEmpty(apmFolder)) return filePath.StartsWith(apmFolder, StringComparison.OrdinalIgnoreCase);

            return false;
        }

        /// <summary>
        /// Tries "Copy of name.ext", then "Copy (1) of name.ext", "Copy (2) of name.ext" and so on
        /// in the same folder until a path does not exist. For a.txt, if the first two candidates
        /// exist, it returns Copy (2) of a.txt.
        /// </summary>
        public static string GetUniqueFileName(string filePath) {
            string path1 = Path.GetDirectoryName(filePath);
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(filePath);
            string extension = Path.GetExtension(filePath);
            int copyCounter = 0;
            bool fileExists;
            string candidateFullPath;
            do {
                candidateFullPath = GetTargetPath(path1, fileNameWithoutExtension, copyCounter, extension);
                ++copyCounter;
                fileExists = File.Exists(candidateFullPath);
            } while (fileExists);
            return candidateFullPath;
        }

        private static string GetTargetPath(string path1, string fileNameWithoutExtension, int copyCounter, string fileExt) {
            if (copyCounter == 0) return Path.Combine(path1, string.Format("Copy of {0}{1}", fileNameWithoutExtension, fileExt));
            return Path.Combine(path1, string.Format("Copy ({0}) of {1}{2}", copyCounter, fileNameWithoutExtension, fileExt));
        }

        /// <summary>
        /// Only logs and shows a message box; callers return on their own afterwards. Errors are
        /// logged at error level with a warning icon, other messages at debug level with an
        /// information icon.
        /// </summary>
        private static void Exit(string message, string title, bool isError = false, Exception ex = null) {
            if (isError) {
                Logger.Write.Error(message, ex);
            }
            else {
                Logger.Write.Debug(message);
            }
            var result = MessageBox.Show(message, title, MessageBoxButton.OK, isError ? MessageBoxImage.Warning : MessageBoxImage.Information);
        }
    }

    /// <summary>
    /// Takes a string argument and ignores it.
    /// </summary>
    internal class AssemblyInfoAttribute : Attribute {
        public AssemblyInfoAttribute(string str) {}
    }
}
