/*
 * Runs every compatible migrator over each file a subclass enumerates from a folder, and returns
 * whether any migrator ran.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Migration
{
    public abstract class MigrationProcessorBase
    {
        protected abstract IFileMigrator[] Migrators { get; }

        public bool Migrate(Version originalVersion, string folderPath)
        {
            Common.Logger.Debug($"Migration process started, folder: {folderPath}, version: ${originalVersion}");

            if (Migrators == null)
                throw new ArgumentNullException(nameof(Migrators));

            if (string.IsNullOrEmpty(folderPath))
                return false;

            // A null version is treated as 0.0, the same default migrators use for their own
            // bounds.
            originalVersion = originalVersion ?? new Version(0, 0);
            bool isAnyChanges = false;

            foreach (string filePath in EnumerateFilePaths(folderPath))
            {
                // Several migrators may apply to one file and run in array order. Where is
                // evaluated lazily, so each later migrator is tested after earlier ones have
                // already changed the file.
                foreach (IFileMigrator migrator in Migrators.Where(fm => fm.IsFileCompatible(filePath, originalVersion)))
                {
                    Common.Logger.Debug($"Migration of {filePath} started, migrator: {migrator.GetType().Name}");
                    isAnyChanges = true;
                    migrator.Migrate(filePath);
                }
            }

            Common.Logger.Debug($"Migration process completed, isAnyChanges: ${isAnyChanges}");
            return isAnyChanges;
        }

        protected abstract IEnumerable<string> EnumerateFilePaths(string folderPath);
    }
}
