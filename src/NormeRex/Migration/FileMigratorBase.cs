/*
 * Decides whether a file should be migrated from a given original version. The version must fall
 * in the subclass's range and the path must end with its suffix. The file must also exist unless
 * the subclass allows it to be missing. Migrate itself is left to subclasses.
 */
using System;
using System.IO;

namespace NormeRex.Migration
{
    public abstract class FileMigratorBase : IFileMigrator
    {
        protected abstract string SupportedFileExtensions { get; }
        protected abstract Version LowestVersion { get; }
        protected abstract Version HighestVersion { get; }

        protected virtual bool AllowsMissingFile => false;

        public bool IsFileCompatible(string filePath, Version originalVersion)
        {
            if (IsVersionCompatible(originalVersion) && IsFilePathCompatible(filePath))
                return DoesFileExist(filePath);

            return false;
        }

        private bool IsVersionCompatible(Version originalVersion)
        {
            // Half-open range with null bounds or version counted as 0.0: with bounds 1.0 and 2.0,
            // versions 1.0 and 1.5 qualify but 2.0 does not.
            return (LowestVersion ?? new Version(0, 0)) <= (originalVersion ?? new Version(0, 0))
                && (HighestVersion ?? new Version(0, 0)) > (originalVersion ?? new Version(0, 0));
        }

        protected virtual bool IsFilePathCompatible(string filePath)
        {
            if (string.IsNullOrEmpty(SupportedFileExtensions) || string.IsNullOrEmpty(filePath))
                return false;

            return filePath.EndsWith(SupportedFileExtensions, StringComparison.OrdinalIgnoreCase);
        }

        private bool DoesFileExist(string filePath)
        {
            return AllowsMissingFile || File.Exists(filePath);
        }

        public abstract void Migrate(string filePath);
    }
}
