/*
 * Static helpers for file-system paths: building unused or temporary file names, normalizing and
 * validating paths, deleting temporary files and folders, and setting or reading a file's
 * read-only flag. The dynamic worklist helpers join and split a folder and a file name on a fixed
 * backslash, so a string built by one can be split back by the other. Delete operations share one
 * lock, run one at a time within the process, and log failures through Logger instead of throwing
 * them.
 */
using System;
using System.IO;

namespace NormeRex.Common
{
    public static class FilePathHelper
    {
        /// <summary>
        /// Used by both dynamic worklist helpers regardless of the platform's own separator.
        /// </summary>
        private const char PATH_SEPARATOR = '\\';

        private static readonly object _syncLock = new object();

        /// <summary>
        /// Tries names in turn until one does not exist. For core "report" and ext ".pdf" it tries
        /// "report (1).pdf", then "report (2).pdf"; with allowNonIndexedFileName it tries
        /// "report.pdf" first, then "report (1).pdf". The ext is appended as given, so it must
        /// carry its own dot.
        /// </summary>
        public static string GenerateUniqueFileNameInFolder(string folder, string fileNameCore, string ext, bool allowNonIndexedFileName = false)
        {
            string candidatePath;
            int selectedIndex = allowNonIndexedFileName ? 0 : 1;
            string indexSuffix = allowNonIndexedFileName ? "" : $" ({selectedIndex})";

            do
            {
                candidatePath = Path.Combine(folder, fileNameCore + indexSuffix + ext);
                selectedIndex++;
                indexSuffix = $" ({selectedIndex})";
            } while (File.Exists(candidatePath));

            return candidatePath;
        }

        /// <summary>
        /// Creates the directory if it is missing; only the path is returned and no file is
        /// created.
        /// </summary>
        public static string GenerateTemporaryFilePath(string fileExtension, string directory = null)
        {
            string path = directory ?? Path.GetTempPath();
            if (!Directory.Exists(path))
            {
                var di = Directory.CreateDirectory(path);
            }
            return Path.Combine(path, ShortGuid.NewGuid().ToString() + fileExtension);
        }


        /// <summary>
        /// Accepts a plain absolute path or a file URI. Trailing separators are trimmed, and the
        /// result is upper-cased unless noCapitalization is set, so "c:\Data\" becomes "C:\DATA"
        /// and two spellings of one folder compare equal as strings.
        /// </summary>
        public static string NormalizePath(string path, bool noCapitalization = false)
        {
            string normalizedPath = Path.GetFullPath(new Uri(path).LocalPath)
                               .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return noCapitalization ? normalizedPath : normalizedPath.ToUpperInvariant();
        }


        /// <summary>
        /// A missing file is logged and ignored; any exception is logged rather than thrown.
        /// </summary>
        public static void DeleteTemporaryFile(string path)
        {
            lock(_syncLock)
            {
                try
                {
                    Logger.Write.Debug("Deleting file " + path + "...");
                    if (!File.Exists(path))
                    {
                        Logger.Write.Debug("The file " + path + " does not exist. The operation canceled.");
                        return;
                    }

                    File.Delete(path);
                    Logger.Write.Debug("File " + path + " is deleted.");
                }
                catch (Exception ex)
                {
                    Logger.Write.Error($"Failed to delete file {path}.", ex);
                }
            }
        }

        /// <summary>
        /// The success line is also logged when the folder did not exist, because ClearCache
        /// returns quietly in that case.
        /// </summary>
        public static void DeleteTemporaryFolder(string path)
        {
            lock (_syncLock)
            {
                try
                {
                    Logger.Write.Debug("Deleting folder "+path);
                    ClearCache(path);
                    Logger.Write.Debug("Folder at " + path + " is deleted.");
                }
                catch (Exception ex)
                {
                    Logger.Write.Error($"Failed to delete folder {path}.", ex);
                }
            }
        }

        /// <summary>
        /// Works depth first (subfolders, then files, then the folder itself) because
        /// Directory.Delete without the recursive flag needs the folder to be empty.
        /// </summary>
        private static void ClearCache(string path)
        {
            if (!Directory.Exists(path))
            {
                return;
            }

            var dirs = Directory.GetDirectories(path);
            for (int i = 0; i < dirs.Length; i++)
            {
                ClearCache(dirs[i]);
            }
            var files = Directory.GetFiles(path);
            for (int i = 0; i < files.Length; i++)
            {
                var file = files[i];
                var attr = File.GetAttributes(file);
                // File.Delete fails on read-only files. The XOR only runs when the flag is set, so
                // it clears the flag.
                if ((attr & FileAttributes.ReadOnly) > 0)
                {
                    File.SetAttributes(file, attr ^ FileAttributes.ReadOnly);
                }
                File.Delete(file);
            }
            Directory.Delete(path);
        }

        /// <summary>
        /// Returns false with a message on the first failed rule; any exception, such as one for a
        /// null path or invalid characters, becomes the message.
        /// </summary>
        public static bool TryValidateFilePath(string path, bool relativePathAllowed, bool networkPathAllowed, out string errorMessage)
        {
            errorMessage = null;
            try
            {
                if (!relativePathAllowed)
                {
                    // GetFullPath resolves relative parts against the current directory, so
                    // "data\x.txt" differs from "C:\work\data\x.txt" and is rejected; "C:\a\..\b"
                    // is rejected too because it normalizes to "C:\b".
                    if (!string.Equals(path, Path.GetFullPath(path), StringComparison.OrdinalIgnoreCase))
                    {
                        errorMessage = "Relative path is not allowed.";
                        return false;
                    }
                }

                // A path with a single leading separator is rejected even when relative paths are
                // allowed. A double leading separator (a UNC path such as "\\server\share") passes
                // only if networkPathAllowed.
                if (path.StartsWith(Path.DirectorySeparatorChar.ToString()) ||
                    path.StartsWith(Path.AltDirectorySeparatorChar.ToString()))
                {
                    if (!path.StartsWith(new string(new[] { Path.AltDirectorySeparatorChar, Path.AltDirectorySeparatorChar })) &&
                        !path.StartsWith(new string(new[] { Path.DirectorySeparatorChar, Path.DirectorySeparatorChar })))
                    {
                        errorMessage = "Relative path is not supported.";
                        return false;
                    }

                    if (!networkPathAllowed)
                    {
                        errorMessage = "Network path is not supported.";
                        return false;
                    }
                }

                if (path.Length > 260)
                {
                    errorMessage = @"The protocol file name is too long. Please select a shorter name and try again.";
                    return false;
                }
            }
            catch (Exception exc)
            {
                errorMessage = exc.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Inverse of ParseDynamicWorklistPath. If filename itself holds a backslash, the split
        /// will fall at that backslash instead.
        /// </summary>
        public static string CombineDynamicWorklistPath(string folder, string filename)
        {
            return $"{folder}{PATH_SEPARATOR}{filename}";
        }

        /// <summary>
        /// Splits a dynamic worklist path into the path and the file name parts. 
        /// </summary>
        /// <param name="path">Concatenated, combined path with photoFamily and the group file names</param>
        /// <param name="path1">Output: the path to the dynamic worklist photo groups container</param>
        /// <param name="path2">Output: the path to the photo file</param>
        /// <returns>True if parsed successfully, otherwise, false</returns>
        public static bool ParseDynamicWorklistPath(string path, out string path1, out string path2)
        {
            // On failure both outputs stay empty strings.
            path1 = path2 = string.Empty;
            // Splits at the last backslash: "A\B\c.jpg" gives "A\B" and "c.jpg".
            int indx = path.LastIndexOf(PATH_SEPARATOR);
            if (indx == -1)
            {
                return false;
            }
            path1 = path.Substring(0, indx);
            path2 = path.Substring(indx + 1);
            return true;
        }

        /// <summary>
        /// Setting FileInfo.IsReadOnly changes the attribute on disk. Returns false for a missing
        /// file or a failure; failures are logged.
        /// </summary>
        public static bool TryMakeReadOnly(string path)
        {
            try
            {
                var fileName = Path.GetFullPath(path);
                if (!File.Exists(fileName))
                {
                    return false;
                }
                var file = new FileInfo(fileName) {IsReadOnly = true};
                return true;
            }
            catch (Exception ex)
            {
                Logger.Write.Error("TryMakeReadOnly failed.", ex);
            }
            return false;
        }

        /// <summary>
        /// Mirror of TryMakeReadOnly, clearing the attribute.
        /// </summary>
        public static bool TryMakeWriteable(string path)
        {
            try
            {
                var fileName = Path.GetFullPath(path);
                if (!File.Exists(fileName))
                {
                    return false;
                }
                var file = new FileInfo(fileName) {IsReadOnly = false};
                return true;
            }
            catch (Exception ex)
            {
                Logger.Write.Error("TryMakeWriteable failed.", ex);
            }
            return false;
        }


        /// <summary>
        /// Unlike the Try methods, a missing file throws ArgumentException instead of returning
        /// false.
        /// </summary>
        public static bool IsDocumentReadOnly(string path)
        {
            var fileName = Path.GetFullPath(path);
            if (!File.Exists(fileName))
            {
                throw new ArgumentException(fileName + " does not exist.");
            }
            FileInfo file = new FileInfo(fileName);
            return file.IsReadOnly;
        }
    }
}
