/*
 * Performs file and folder operations on the local disk by string path and logs them. File and
 * folder deletions run under one static lock that every instance shares, and they log failures
 * instead of throwing. Folder deletion walks the tree depth-first and clears read-only flags so
 * files can be removed. The read-only toggles report success as a boolean and log any exception.
 */
using System;
using System.IO;
using System.IO.Compression;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Desktop.IO
{
    /// <inheritdoc />
    [Serializable]
    public class FileStorage : IFileStorage
    {
        public FileStorage(ILog log)
        {
            Log = log ?? throw new ArgumentNullException(nameof(log));
        }
        
        /// <summary>
        /// Used to serialize deletions working on the directory.
        /// </summary>
        private static readonly object Padlock = new object();
        
        private ILog Log { get; }

        /// <inheritdoc />
        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        /// <inheritdoc />
        public bool IsReadOnly(string path)
        {
            // The path is made absolute first, so the error message shows the full path; a missing
            // file throws ArgumentException instead of returning false.
            var destinationAddress = Path.GetFullPath(path);
            if (!File.Exists(destinationAddress))
            {
                throw new ArgumentException(destinationAddress + @" does not exist.");
            }

            var fileInfo = new FileInfo(destinationAddress);
            return fileInfo.IsReadOnly;
        }

        /// <inheritdoc />
        public string ReadAllText(string path)
        {
            return File.ReadAllText(path);
        }

        /// <inheritdoc />
        public void DeleteFile(string path)
        {
            // The lock is static, so deletes from different FileStorage instances in the same
            // application domain also wait on each other.
            lock (Padlock)
            {
                try
                {
                    Log.Debug(@"Deleting file " + path + @"...", null);
                    if (!File.Exists(path))
                    {
                        Log.Debug(@"The file " + path + @" does not exist. The operation canceled.", null);
                        // A missing file counts as success and is not logged as an error.
                        return;
                    }

                    File.Delete(path);
                    Log.Debug(@"File " + path + @" is deleted.", null);
                }
                catch (Exception e)
                {
                    // Errors are logged and swallowed, so the caller cannot tell a failed delete
                    // from a successful one.
                    Log.Error(@"Failed to delete file " + path + @".", e);
                }
            }
        }

        /// <inheritdoc />
        public void DeleteFolder(string path)
        {
            lock (Padlock)
            {
                try
                {
                    Log.Debug(@"Deleting folder " + path, null);
                    DeleteSubfolders(path);
                    Log.Debug(@"Folder at " + path + @" is deleted.", null);
                }
                catch (Exception e)
                {
                    Log.Error(@"Failed to delete folder " + path + @".", e);
                }
            }
        }

        /// <inheritdoc />
        public void CreateFolder(string path, bool overwrite = false)
        {
            if (overwrite)
            {
                // DeleteFolder swallows its errors, so creation goes ahead even if the old folder
                // was only partly removed.
                DeleteFolder(path);
            }
            
            // When overwrite is false, an existing folder and its content are kept.
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
            Log.Debug(@"Folder created at " + path + @".", null);
        }

        private void DeleteSubfolders(string directoryPath)
        {
            // A missing folder ends the recursion quietly, which also makes DeleteFolder a no-op
            // for absent paths.
            if (!Directory.Exists(directoryPath))
            {
                return;
            }

            // Delete child directories
            var directories = Directory.GetDirectories(directoryPath);
            foreach (var directory in directories)
            {
                // Children are deleted first because the final Directory.Delete is not recursive
                // and needs an empty folder.
                DeleteSubfolders(directory);
            }

            // Delete children files
            var files = Directory.GetFiles(directoryPath);
            foreach (var file in files)
            {
                var attributes = File.GetAttributes(file);
                if (attributes.HasFlag(FileAttributes.ReadOnly))
                {
                    // The XOR runs only when the flag is set, so it clears just ReadOnly and keeps
                    // the other attributes; File.Delete refuses read-only files.
                    File.SetAttributes(file, attributes ^ FileAttributes.ReadOnly);
                }

                File.Delete(file);
            }

            // Delete itself
            Directory.Delete(directoryPath);
        }

        /// <inheritdoc />
        public bool TryMakeReadOnly(string path)
        {
            try
            {
                var destinationAddress = Path.GetFullPath(path);
                // A missing file returns false without logging.
                if (!File.Exists(destinationAddress))
                {
                    return false;
                }

                // Setting IsReadOnly through FileInfo writes the attribute to the file
                // immediately.
                var fileInfo = new FileInfo(destinationAddress) {IsReadOnly = true};
                return true;
            }
            catch (Exception e)
            {
                Log.Error("TryMakeReadOnly failed.", e);
                return false;
            }
        }

        /// <inheritdoc />
        public bool TryMakeWriteable(string path)
        {
            try
            {
                var destinationAddress = Path.GetFullPath(path);
                if (!File.Exists(destinationAddress))
                {
                    return false;
                }

                var fileInfo = new FileInfo(destinationAddress) {IsReadOnly = false};
                return true;
            }
            catch (Exception e)
            {
                Log.Error("TryMakeWriteable failed.", e);
                return false;
            }
        }
    }
    
    
}
