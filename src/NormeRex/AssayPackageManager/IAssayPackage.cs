/*
 * Declares an unpacked package with its source file and extraction folder, file add, replace and
 * delete operations, and disposal.
 */
using System;

namespace NormeRex.AssayPackageManager
{
    public interface IAssayPackage: IDisposable
    {
        string SourceFilePath { get; }
        string UnPackedFolder { get; }
        
        void AddOrUpdateFile(string targetFilePath, string contents);
        void AddOrUpdateFile(string targetFilePath, byte[] contents);

        void DeleteFile(string targetFilePath);
    }

}
