/*
 * Describes a disposable package with a source file and an unpacked folder, where callers add,
 * replace or delete files by target path.
 */
using System;

namespace NormeRex.PlugIns.Packages
{
    public interface IAssayPackage : IDisposable
    {
        string SourceFilePath { get; }

        string UnPackedFolder { get; }

        void AddOrUpdateFile(string targetFilePath, string contents);

        void AddOrUpdateFile(string targetFilePath, byte[] contents);

        void DeleteFile(string targetFilePath);

    }
}
