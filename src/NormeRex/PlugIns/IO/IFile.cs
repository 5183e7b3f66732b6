/*
 * File handle offering streams, whole-file byte reads and writes, move, copy, delete, timestamps
 * and length. Files can be compared for equality, and GetFolder returns the containing folder,
 * which the copy helpers create before writing.
 */
using System;
using System.IO;

namespace NormeRex.PlugIns.IO
{
    public interface IFile : IFileSystemEntity, IEquatable<IFile>
    {
        bool IsReadOnly { get; }

        IFolder GetFolder();

        Stream Create();
        StreamWriter CreateText();
        Stream OpenRead();
        byte[] ReadBytes();
        void WriteBytes(byte[] data);
        void Move(IFile target);
        void Copy(IFile target);
        void Delete();

        DateTime GetCreationTime();
        void SetCreationTime(DateTime time);

        DateTime GetLastWriteTime();
        void SetLastWriteTime(DateTime time);

        long GetLength();
    }
}
