using System;
using System.IO;
using System.Linq;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;

namespace App.FolderSecurity
{
    /// <summary>
    /// The responsibility of this class is to backup everything under a single security folder.
    /// </summary>
    internal class FolderBackup : IDisposable
    {
        /// <summary>
        /// Logging interface.
        /// </summary>
        private readonly ILog _log;

        /// <summary>
        /// Security folder to get a backup of.
        /// </summary>
        private readonly IFolder _sourceFolder;

        /// <summary>
        /// Location to store the backup data.
        /// </summary>
        private readonly ISandbox _backupFolder;

        public FolderBackup(ILog log, IFolder sourceFolder, ISandbox backupFolder)
        {
            _log = log ?? throw new ArgumentNullException(nameof(log));
            _sourceFolder = sourceFolder ?? throw new ArgumentNullException(nameof(sourceFolder));
            _backupFolder = backupFolder ?? throw new ArgumentNullException(nameof(backupFolder));
        }

        /// <summary>
        /// Logging interface.
        /// </summary>
        private ILog Log => _log;

        /// <summary>
        /// Folder path containing the security files to backup.
        /// </summary>
        private IFolder SourceFolder => _sourceFolder;

        /// <summary>
        /// Source folder path.
        /// </summary>
        private string SourFolderPath => SourceFolder.Path;

        /// <summary>
        /// Backup folder on which to store the backup file.
        /// </summary>
        private ISandbox BackupFolder => _backupFolder;

        /// <summary>
        /// Backup folder path.
        /// </summary>
        private string BackupFolderPath => BackupFolder.Path;

        private bool HaveSourceFolder()
        {
            // Can't backup what doesn't exist.
            return Directory.Exists(SourFolderPath);
        }

        /// <summary>
        /// Check if backup exists and is not empty.
        /// </summary>
        /// <returns>True if exists otherwise false;</returns>
        public bool HasBackupFiles()
        {
            // Backup exists only if the file exists in the backup folder.
            if (BackupFolder.Exists())
            {
                // An existing backup folder with no files counts as no backup.
                return BackupFolder.EnumerateFiles("*", false).Any();
            }

            return false;
        }

        /// <summary>
        /// Perform the security folder backup.
        /// </summary>
        public void Backup()
        {
            Log.Trace(nameof(FolderBackupOperations) + "." + nameof(Backup) + "()");

            // Attempt to secure a backup, and if it fails report that the configuration could not be backed up.
            if (!HaveSourceFolder())
            {
                // A missing source folder is not an error. Nothing is copied, so HasBackupFiles
                // may still return false afterwards.
                return;
            }
            try
            {
                CopyFolderRecursive(SourFolderPath, BackupFolderPath);
            }
            catch (Exception e)
            {
                Log.Error("Backup Secure backup failed.", e);
                // The cause is only logged above. Callers receive just this message, with no inner
                // exception.
                throw new InvalidOperationException("Unable to backup current security configuration. Please make sure the configuration files or folders are not locked and try again.");
            }
        }

        /// <summary>
        /// Restore the security folder files.
        /// </summary>
        public void Restore()
        {
            Log.Trace(nameof(FolderBackupOperations) + "." + nameof(Restore) + "()");

            // Attempt to restore the security folder files from the backup location.
            try
            {
                // Deleting first means files missing from the backup do not survive the restore.
                // Copying alone would only overwrite matching files.
                SourceFolder.Delete(true);
                SourceFolder.Create();

                CopyFolderRecursive(BackupFolderPath, SourFolderPath);
            }
            catch (Exception e)
            {
                // Restore failures are logged and not rethrown, so the folder may be left partly
                // restored.
                Log.Error("Unable to restore security folder configuration. Some settings might be lost.", e);
            }
        }

        /// <summary>
        /// Copies the files, then each subfolder, overwriting files of the same name. Destination
        /// files that are absent from the source are kept. A missing source returns without copying
        /// anything.
        /// </summary>
        private void CopyFolderRecursive(string source, string destination)
        {
            Log.Trace("CopyFolderRecursive(" + source + "," + destination + ")");

            if (!Directory.Exists(source))
            {
                return;
            }

            // CreateDirectory does nothing when the folder already exists, so a repeated backup
            // copies over the old one.
            Directory.CreateDirectory(destination);

            foreach (string file in Directory.EnumerateFiles(source))
            {
                string dest = Path.Combine(destination, Path.GetFileName(file));
                File.Copy(file, dest, true);
            }

            foreach (string dir in Directory.EnumerateDirectories(source))
            {
                string dest = Path.Combine(destination, Path.GetFileName(dir));
                CopyFolderRecursive(dir, dest);
            }
        }

        /// <summary>
        /// Release resources.
        /// </summary>
        public void Dispose()
        {
            // Only the backup sandbox is disposed here, not the source folder.
            BackupFolder.Dispose();
        }

        private const string FolderBackupOperations = "FolderBackupOperations";
    }
}
