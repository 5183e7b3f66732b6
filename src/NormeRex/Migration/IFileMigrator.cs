/*
 * Lets a processor test each migrator for a file, then run it.
 */
using System;

namespace NormeRex.Migration
{
    public interface IFileMigrator
    {
        bool IsFileCompatible(string filePath, Version originalVersion);
        void Migrate(string filePath);
    }
}
