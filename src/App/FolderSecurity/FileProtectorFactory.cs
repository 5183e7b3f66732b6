/*
 * Turns file and folder items from the visitor into protectors that edit their access control
 * lists. A missing file is an error, but a missing folder is created first. Any failure while
 * creating or opening a folder is traced and rethrown as an ArgumentException that carries the
 * original as its inner exception.
 */
using System;
using System.IO;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;

namespace App.FolderSecurity
{
    internal class FileProtectorFactory : IFileSystemVisitor
    {
        private readonly ILog log;

        public FileProtectorFactory(ILog log)
        {
            this.log = log ?? throw new ArgumentNullException(nameof(log));
        }

        private ILog Log => log;

        public ISession VisitFile(IFile file)
        {
            if (file == null)
            {
                throw new ArgumentNullException(nameof(file));
            }

            // Files are not created here, unlike folders in VisitFolder.
            if (!file.Exists())
            {
                throw new InvalidOperationException(
                    string.Format("The specified file \"{0}\" does not exist or is not accessible.", file));
            }

            return new FileProtector(new FileInfo(file.Path), Log);
        }

        public ISession VisitFolder(IFolder folder)
        {
            if (folder == null)
            {
                throw new ArgumentNullException(nameof(folder));
            }

            try
            {
                // This is inside the try, so a failure to create the folder is wrapped the same
                // way as a failure to read its security.
                EnsureFolderExists(folder);
                return new FolderProtector(new DirectoryInfo(folder.Path), Log);
            }
            catch (Exception ex)
            {
                Log.Trace(string.Format("{0}.{1}({2}) failed.", "FolderProtector", "CreateForFolder", folder), ex);
                throw new ArgumentException(string.Format("The folder {0} is not accessible.", folder), ex);
            }
        }

        private void EnsureFolderExists(IFolder folder)
        {
            Log.Trace(
                string.Format("{0}.{1}({2})", "FolderProtector", "EnsureFolderExists", folder),
                ExceptionHolder.LastException);

            if (!folder.Exists())
            {
                folder.Create();
            }
        }
    }
}
