/*
 * Gives each instance its own temporary directory, created at construction, and hands out file
 * paths inside it through FilePathHelper. Dispose, or the finalizer if Dispose never runs, passes
 * that directory to FilePathHelper.DeleteTemporaryFolder.
 */
using System;
using System.IO;

namespace NormeRex.Common
{
    public sealed class TemporaryPathManager : MarshalByRefObject, ITemporaryPathManager, IDisposable
    {
        private const string DefaultRootFolderName = "NormeRexDesktop";

        private readonly string _temporaryInstanceDirectory;

        public TemporaryPathManager() : this(DefaultRootFolderName)
        {
        }

        public TemporaryPathManager(string rootFolderName) : this(rootFolderName, false)
        {
        }

        /// <summary>
        /// When isFolderName is true the argument is used verbatim as the directory, which
        /// FromFolder relies on.
        /// </summary>
        private TemporaryPathManager(string folderName, bool isFolderName)
        {
            // With the default root this yields the system temp path, then NormeRexDesktop, then a
            // fresh ShortGuid folder, so instances never share a directory.
            _temporaryInstanceDirectory = isFolderName ? folderName : Path.Combine(Path.GetTempPath(), folderName, ShortGuid.NewGuid().ToString());

            if (!Directory.Exists(TemporaryInstanceDirectory))
            {
                Directory.CreateDirectory(TemporaryInstanceDirectory);
            }
        }

        public static TemporaryPathManager FromFolder(string temporaryFolder)
        {
            return new TemporaryPathManager(temporaryFolder, true);
        }

        public string TemporaryInstanceDirectory { get { return _temporaryInstanceDirectory; } }

        ~TemporaryPathManager()
        {
            DoResourceCleaning(false);
        }

        public string GenerateTemporaryFilePath(string fileExtension, string subDirectory = null)
        {
            var path = TemporaryInstanceDirectory;

            // A null subDirectory becomes empty, so Path.Combine leaves the instance directory
            // unchanged.
            var directory = subDirectory ?? "";

            var folderPath = Path.Combine(path, directory);

            return FilePathHelper.GenerateTemporaryFilePath(fileExtension, folderPath);
        }

        public void Dispose()
        {
            DoResourceCleaning(true);

            // Stops the finalizer from repeating the deletion after an explicit Dispose.
            GC.SuppressFinalize(this);
        }

        private void DoResourceCleaning(bool disposing)
        {
            FilePathHelper.DeleteTemporaryFolder(TemporaryInstanceDirectory);
        }
    }
}
