/*
 * Deletes or duplicates one file, but only when enhanced security is on, and only behind a login,
 * a permission check and an audit-trail entry. Main checks for exactly two arguments, an operation
 * switch and a path, and passes the path to Delete or Duplicate. Both run their file work through
 * PerformSecureFileOperation. That method logs in, checks the "FileOps" right for the operation,
 * may ask for confirmation, and starts impersonation for files under the shared data folder. It
 * then runs either a plain action or one that returns success plus a log message, and writes the
 * audit entry. Exceptions end in a warning box in Main.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace SecureFileOp
{
    static class Program
    {
        private const int SHCNF_PATH = 0x0001;
        /// <summary>
        /// The wide-character path flag matches the UTF-16 buffer that Marshal.StringToHGlobalUni
        /// builds in ShellChangeNotify.
        /// </summary>
        private const int SHCNF_PATHW = 0x0005;
        private const int SHCNE_DELETE = 0x00000004;
        private const int SHCNE_CREATE = 0x00000002;
        /// <summary>
        /// Combined with the path flag, this makes SHChangeNotify return only after the
        /// notification has been handled, so the buffer can be freed right after the call.
        /// </summary>
        private const int SHCNF_FLUSH = 4096;

        [DllImport("shell32.dll")]
        static extern void SHChangeNotify(int wEventId, int uFlags, IntPtr dwItem1, IntPtr dwItem2);

        private enum FileType
        {
            Ars,
            Apr,
            Mlo,
            Daq
        }

        /// <summary>
        /// Windows Forms dialogs and the shell call expect a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);

            try
            {
                // The first argument is the operation switch and the second is the file path.
                if (args.Length != 2)
                {
                    System.Windows.Forms.MessageBox.Show("This tool has been launched with the wrong number of arguments.", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return;
                }


                MADMINLib.MantaPreferences prefs = new MADMINLib.MantaPreferences();

                // Checked before any login, so no security prompt appears when the feature is off.
                if (!prefs.UseSecurity)
                {
                    System.Windows.Forms.MessageBox.Show("Enhanced Security is not in use so no operation will be performed. ", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return;
                }

                // Lowercasing makes the switch case-insensitive, so "/DELETE" also reaches Delete.
                string operation = args[0].ToLower();
                switch (operation)
                {
                    case "/delete":
                        Delete(args[1]);
                        break;
                    case "/duplicate":
                        Duplicate(args[1]);
                        break;
                    default:
                        System.Windows.Forms.MessageBox.Show(string.Format("Argument not supported {0}", args[0]));
                        break;
                }

            
                
            }
            catch (Exception ex)
            {
                // Any failure, including the InvalidProgramException raised during login, ends up
                // here with its stack trace.
                System.Windows.Forms.MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// The extension is lowercased, so ".APR" gives Apr; any other extension, or none, throws
        /// NotSupportedException.
        /// </summary>
        private static FileType DetermineFileType(string filename)
        {
            string ext = Path.GetExtension(filename).ToLower();
            switch (ext)
            {
                case ".apr":
                    return FileType.Apr;
                case ".ars":
                    return FileType.Ars;
                case ".mlo":
                    return FileType.Mlo;
                case ".daq":
                    return FileType.Daq;
            }
            throw new NotSupportedException(string.Format("File type {0} not supported", filename));
        }

        private static void Delete(string filename)
        {
            // Only Yes counts as consent: No and Cancel both return false, and
            // PerformSecureFileOperation then shows its "cancelled" message.
            Predicate<string> confirm = (accountName) =>
            {
                string promptMsg = string.Format("Are you sure that you would like to delete the file:\r\n\r\n{0}\r\n\r\nand log this operation under your {1} account?\r\n\r\nThe delete operation cannot be undone.", Path.GetFileName(filename), accountName);
                var res = System.Windows.Forms.MessageBox.Show(promptMsg, "Confirm", System.Windows.Forms.MessageBoxButtons.YesNoCancel, System.Windows.Forms.MessageBoxIcon.Question);

                return res == System.Windows.Forms.DialogResult.Yes;

            };
            // Runs inside PerformSecureFileOperation after the checks and, when needed, inside
            // impersonation.
            Operation operation = () =>
            {
                File.Delete(filename);
            };

            string logMessage = string.Format("The file {0} was deleted", filename);
            // The shell is told of the removal only when the method reports success, which it does
            // after the audit entry is written.
            if (PerformSecureFileOperation("Delete", filename, operation, null, confirm, logMessage))
            {
                ShellChangeNotify(filename, SHCNE_DELETE);
            }
        }

        /// <summary>
        /// Suggests a free "Copy of" name, lets the user edit only the base name, and keeps the
        /// original folder and extension. Cancel, invalid characters or an existing target return
        /// false with an empty log message. Example: for report.apr, when "Copy of report.apr"
        /// exists, the box is prefilled with "Copy (1) of report".
        /// </summary>
        private static bool DuplicateOperation(string filePathToCopy, out string logMessage)
        {
            string filePathProposed = CreateDuplicateFilename(filePathToCopy);
            string newFileNameWithoutExt = Path.GetFileNameWithoutExtension(filePathProposed);
            string directory = Path.GetDirectoryName(filePathToCopy);
            string extension = Path.GetExtension(filePathToCopy);

            logMessage = "";

            if (!DisplayDuplicateForm(ref newFileNameWithoutExt))
            {
                return false;
            }

            // Stops separators and other invalid characters from reaching Path.Combine, where they
            // could point the copy at another folder.
            if (newFileNameWithoutExt.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                System.Windows.Forms.MessageBox.Show(string.Format("The new filename contains invalid characters. The operation has been cancelled."), "Cancelled", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                return false;
            }

            filePathProposed = Path.Combine(directory, newFileNameWithoutExt + extension);
            // The name may already exist because the user edited it. File.Copy without overwrite
            // would throw, so this check shows a plain message instead.
            if (File.Exists(filePathProposed))
            {
                System.Windows.Forms.MessageBox.Show(string.Format("There is already a file named {0}. The operation has been cancelled.", newFileNameWithoutExt), "Cancelled", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                return false;
            }

            File.Copy(filePathToCopy, filePathProposed);
            // The notification is sent here because Duplicate ignores the result of
            // PerformSecureFileOperation.
            ShellChangeNotify(filePathProposed, SHCNE_CREATE);

            logMessage = string.Format("The file {0} was duplicated to {1}", filePathToCopy, filePathProposed);
            return true;
        }


        private static void Duplicate(string filePathToCopy)
        {
            // With operation null, the advOperation branch runs, and the empty log message is
            // replaced by the one DuplicateOperation returns. The lambda uses the captured path
            // rather than its parameter, which holds the same value.
            PerformSecureFileOperation("Duplicate", filePathToCopy,
                null
                , (s) =>
                {
                    string logMessage;
                    bool res = DuplicateOperation(filePathToCopy, out logMessage);
                    return Tuple.Create(res, logMessage);
                }
                , null, "");
        }

        /// <summary>
        /// newFileName goes in as the suggested name and is replaced with the user's entry only
        /// when the dialog returns OK.
        /// </summary>
        private static bool DisplayDuplicateForm(ref string newFileName)
        {
            using (FormDuplicate dupForm = new FormDuplicate())
            {
                dupForm.FileName = newFileName;
                if (dupForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    newFileName = dupForm.FileName;
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        private static void ShellChangeNotify(string filename, int shcne)
        {
            IntPtr unmanagedString = Marshal.StringToHGlobalUni(filename);
            SHChangeNotify(shcne, SHCNF_PATHW | SHCNF_FLUSH, unmanagedString, IntPtr.Zero);
            Marshal.FreeHGlobal(unmanagedString);
        }



        private delegate void Operation();

        /// <summary>
        /// Returns false on a failed login, a missing right, a declined confirmation or a failed
        /// advOperation, and writes no audit entry in those cases. The steps run in a fixed order:
        /// login, permission check, confirmation, impersonation, operation, audit entry. When both
        /// operation and advOperation are given, only operation runs.
        /// </summary>
        private static bool PerformSecureFileOperation(string authorisationId, string filename, Operation operation, Func<string, Tuple<bool, string>> advOperation, Predicate<string> confirm, string logMessage)
        {

            MantaSecurity.MantaSecurityManager securityMgr = new MantaSecurity.MantaSecurityManager();

            try
            {
                if (!securityMgr.LogIn(0))
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Only this specific access failure is turned into a clearer exception; anything
                // else is rethrown with its original stack.
                if (ex.Message.Contains("cannot be made because the running process does not belong to the Administrator role and the file is located in a protected folder."))
                {
                    throw new InvalidProgramException("The legacy manifest file SecureFileOp.manifest.exe is missing", ex);
                }
                throw;
            }

            if (!securityMgr.CanPerformOperation("FileOps", authorisationId))
            {
                System.Windows.Forms.MessageBox.Show("You do not have permission to perform this operation.  Please contact your security administrator for further information.", "Information", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                return false;
            }

            if (confirm != null)
            {
                // The confirmation receives the logged-in user name so the prompt can name the
                // account under which the operation is logged.
                if (!confirm(securityMgr.GetLoggedInUserName()))
                {
                    System.Windows.Forms.MessageBox.Show("The operation was cancelled.", "Information", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    return false;
                }
            }
            bool impersonate = IsFileInSecureFolder(filename);

            MantaSecurity.MantaImpersonation impersonation = null;
            if (impersonate)
            {
                impersonation = new MantaSecurity.MantaImpersonation();
                impersonation.ImpersonationStartAssayData();
            }
            if (operation != null)
            {
                operation();
            }
            else if (advOperation != null)
            {
                // The file name is passed through; the result's first item is success and the
                // second is the audit text.
                var resTup = advOperation(filename);
                if (!resTup.Item1)
                {
                    return false;
                }
                logMessage = resTup.Item2;
            }
            if (impersonate)
            {
                impersonation.ImpersonationEnd();
            }

            // The entry is recorded under the account that logged in above.
            securityMgr.AddAuditTrailEntryOperation("File Operation", logMessage);
            return true;

        }

        /// <summary>
        /// Returns true when the path lies under the all-users data folder, comparing without
        /// regard to case. A null or empty folder setting means no impersonation.
        /// </summary>
        private static bool IsFileInSecureFolder(string filepath)
        {
            
            MADMINLib.MantaPaths paths = new MADMINLib.MantaPaths();

            string assayDataFolder = paths.ParentDataDirForAllUsers;
            if (string.IsNullOrEmpty(assayDataFolder))
            {
                return false;
            }

            string fullPath = Path.GetFullPath(filepath);
            // Normalising to exactly one trailing separator stops sibling folders from matching.
            // For example, with folder C:\Data, C:\Data2\x.apr does not match, while C:\Data\x.apr
            // does.
            string folder = Path.GetFullPath(assayDataFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(folder, StringComparison.OrdinalIgnoreCase);

        }


        /// <summary>
        /// Tries i = 0, 1, 2 and so on, and returns the first candidate that does not exist.
        /// Example: if "Copy of a.daq" and "Copy (1) of a.daq" exist, the result is "Copy (2) of
        /// a.daq".
        /// </summary>
        public static string CreateDuplicateFilename(string filePath)
        {
            string newFilePath;

            string directory = Path.GetDirectoryName(filePath);
            string filename = Path.GetFileNameWithoutExtension(filePath);
            string extension = Path.GetExtension(filePath);

            int i = 0;

            do
            {
                newFilePath = CreateDuplicate(directory, filename, i, extension);
                i++;
            }
            while (File.Exists(newFilePath));

            return newFilePath;
        }

        /// <summary>
        /// When i is 0, the name has no number; for any other i the name carries "(i)", e.g. i = 3
        /// gives "Copy (3) of name.ext".
        /// </summary>
        private static string CreateDuplicate(string directory, string filename, int i, string extension)
        {
            if (i == 0)
            {
                return Path.Combine(directory, string.Format("Copy of {0}{1}", filename, extension));
            }
            else
            {
                return Path.Combine(directory, string.Format("Copy ({0}) of {1}{2}", i, filename, extension));
            }
        }
    }
}
