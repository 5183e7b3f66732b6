/*
 * Wraps a local directory path and builds DiskFolder and DiskFile objects for its children,
 * handing each one its own log. EnumerateFolders and EnumerateFiles return LINQ projections that
 * create objects as the caller iterates, while GetFiles builds an array at once. Both file queries
 * use GetSearchOptionFor to search either the top level only or the whole tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Desktop.IO
{
    /// <inheritdoc />
    /// <summary>
    /// Provides file system support based on paths of the local file system.
    /// </summary>
    [Serializable]
    internal class DiskFolder : FileSystemEntity, IFolder
    {
        public DiskFolder(ILog log, string path)
            : base(log, path)
        {
        }

        /// <inheritdoc />
        public override bool Exists()
        {
            return Directory.Exists(Path);
        }

        /// <inheritdoc />
        public void Create()
        {
            // Returning early makes Create idempotent; CreateDirectory also builds any missing
            // parent folders.
            if (Exists())
            {
                return;
            }

            Directory.CreateDirectory(Path);
        }
        
        /// <inheritdoc />
        public void Delete(bool recursive)
        {
            try
            {
                // When recursive is false, a folder that still holds entries fails, and that
                // failure reaches the caller wrapped as FileSystemOperationException.
                Directory.Delete(Path, recursive);
            }
            catch (Exception e)
            {
                throw new FileSystemOperationException("Failed to delete folder " + Path + ".", e);
            }
        }

        /// <inheritdoc />
        public IEnumerable<IFolder> EnumerateFolders()
        {
            // Select runs as the caller iterates, creating each DiskFolder on demand.
            return
                Directory
                    .EnumerateDirectories(Path)
                    .Select(folderAddress => new DiskFolder(Log, folderAddress));
        }

        /// <inheritdoc />
        public IReadOnlyList<IFile> GetFiles(string pattern = "*", bool recursive = false)
        {
            // ToArray runs the search immediately, so the returned list is a snapshot that later
            // disk changes do not affect.
            var destinationAddressFilePaths =
                Directory
                    .GetFiles(Path, pattern, GetSearchOptionFor(recursive))
                    .Select(filePath => new DiskFile(Log, filePath))
                    .ToArray();
            return destinationAddressFilePaths;
        }

        /// <inheritdoc />
        public IEnumerable<IFile> EnumerateFiles(string pattern = "*", bool recursive = false)
        {
            return
                Directory
                    .EnumerateFiles(Path, pattern, GetSearchOptionFor(recursive))
                    .Select(filePath => new DiskFile(Log, filePath));
        }

        private SearchOption GetSearchOptionFor(bool recursive)
        {
            // Example: true searches every nested subfolder, false searches only this folder.
            return recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
        }

        /// <inheritdoc />
        public IFolder GetSubFolder(string folderName)
            => new DiskFolder(Log,
                System.IO.Path.Combine(Path, folderName));

        /// <inheritdoc />
        public IFile GetFile(string fileName)
            => new DiskFile(Log,
                System.IO.Path.Combine(Path, fileName));

        /// <inheritdoc />
        public IFile GetUniqueFile(string fileNameCore, string ext, bool allowNonIndexed = false)
            => new DiskFile(Log,
                Paths.GenerateUnique(Path, fileNameCore, ext, allowNonIndexed));
    }
}
