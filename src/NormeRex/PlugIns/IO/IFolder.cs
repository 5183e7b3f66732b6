/*
 * Folder handle that creates, deletes and lists its contents and hands out file handles. Listing
 * defaults to pattern "*" without recursion, and these defaults bind at compile time for callers
 * using this interface.
 */
using System.Collections.Generic;

namespace NormeRex.PlugIns.IO
{
    public interface IFolder : IFileSystemEntity
    {
        void Create();

        void Delete(bool recursive);
        IEnumerable<IFolder> EnumerateFolders();
        IReadOnlyList<IFile> GetFiles(string pattern = "*", bool recursive = false);
        IEnumerable<IFile> EnumerateFiles(string pattern = "*", bool recursive = false);

        IFolder GetSubFolder(string folderName);

        IFile GetFile(string fileName);
        IFile GetUniqueFile(string fileNameCore, string ext, bool allowNonIndexed = false);
    }
}
