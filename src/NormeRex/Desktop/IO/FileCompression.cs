/*
 * Zips a folder into a file and unzips a file into a folder. The plain overloads use
 * System.IO.Compression, and the password overloads use the Syncfusion ZipArchive with AES-256.
 * The plain overloads check for null arguments and a missing source before delegating; the
 * password overloads make no such checks. During password extraction, each entry's resolved path
 * is checked against the target folder before the entry is written.
 */
using System;
using NormeRex.PlugIns.IO;
using Syncfusion.Compression;
using Syncfusion.Compression.Zip;

namespace NormeRex.Desktop.IO
{
    public class FileCompression : IFileCompression
    {
        public FileCompression()
        {
        }

        /// <inheritdoc />
        public void Compress(IFolder source, IFile target)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            if (!source.Exists())
            {
                throw
                    new FileSystemOperationException(string.Format("The source folder {0} does not exist.", source));
            }

            // CreateFromDirectory includes subfolders and throws if the target file already
            // exists.
            System.IO.Compression.ZipFile.CreateFromDirectory(source.Path, target.Path);
        }

        /// <inheritdoc />
        public void Compress(IFolder source, IFile target, string password)
        {
            using (var archive = new ZipArchive())
            {
                // Only top-level files are added, because recursive is false.
                foreach (var file in source.EnumerateFiles("*", false))
                {
                    archive.AddFile(file.Path);
                }
                archive.Protect(password, EncryptionAlgorithm.AES256);
                archive.Save(target.Create(), true);
            }
        }

        /// <inheritdoc />
        public void Decompress(IFile source, IFolder target)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            if (!source.Exists())
            {
                throw
                    new FileSystemOperationException(string.Format("The source file {0} does not exist.", source));
            }

            // ExtractToDirectory throws if a file for an entry already exists in the target.
            System.IO.Compression.ZipFile.ExtractToDirectory(source.Path, target.Path);
        }

        /// <inheritdoc />
        public void Decompress(IFile source, IFolder target, string password)
        {
            using (var archive = new ZipArchive())
            {
                archive.Open(source.OpenRead(), true, password);
                foreach (var zipArchiveItem in archive.Items)
                {
                    var file = target.GetFile(zipArchiveItem.ItemName);
                    // Each entry name is combined with the target path and checked before writing.
                    // An entry such as ..\x.txt resolves above the target folder and stops
                    // extraction with an exception; entries written before it stay on disk.
                    if (!IsInsideFolder(target, file))
                    {
                        throw new FileSystemOperationException(
                            string.Format("The archive entry {0} lies outside the target folder {1}.",
                                zipArchiveItem.ItemName, target));
                    }

                    using (var stream = file.Create())
                    {
                        zipArchiveItem.DataStream.CopyTo(stream);
                    }
                }
            }
        }

        private static bool IsInsideFolder(IFolder folder, IFile file)
        {
            // An empty folder path stands for the current directory.
            var basePath = System.IO.Path.GetFullPath(string.IsNullOrEmpty(folder.Path) ? "." : folder.Path);
            // The trailing separator keeps a sibling such as C:\outdoor from passing as inside
            // C:\out, because C:\outdoor\ does not start with C:\out\.
            if (!basePath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                basePath += System.IO.Path.DirectorySeparatorChar;
            }

            var filePath = System.IO.Path.GetFullPath(file.Path);
            return filePath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
    }
}
