/*
 * Wraps one local file path and forwards each operation to the static File and FileInfo calls.
 * Reads, length queries, moves and copies first check that the file exists and throw
 * FileSystemOperationException if it does not. Byte reads, byte writes and deletes wrap
 * lower-level failures in that same exception. Move and Copy accept only DiskFile targets. Two
 * instances are equal when their paths match ignoring case, and the hash code uses the same
 * comparer.
 */
using System;
using System.IO;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Desktop.IO
{
    /// <summary>
    /// Describes a file on the local file system.
    /// </summary>
    [Serializable]
    internal class DiskFile : FileSystemEntity, IFile, IEquatable<IFile>, IEquatable<DiskFile>
    {
        public DiskFile(ILog log, string path)
            : base(log, path)
        {
        }

        public override bool Exists()
        {
            return File.Exists(Path);
        }
        
        /// <inheritdoc />
        public bool IsReadOnly => new FileInfo(Path).IsReadOnly;

        /// <inheritdoc />
        public IFolder GetFolder()
        {
            var folderName = System.IO.Path.GetDirectoryName(Path);
            return new DiskFolder(Log, folderName);
        }

        /// <inheritdoc />
        public Stream Create()
        {
            return File.Create(Path);
        }

        /// <inheritdoc />
        public StreamWriter CreateText()
        {
            return File.CreateText(Path);
        }

        /// <inheritdoc />
        public Stream OpenRead()
        {
            // FileShare.ReadWrite lets the file open while other handles read or write it; no
            // existence check is made, so FileMode.Open throws for an absent file.
            return File.Open(Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }

        public byte[] ReadBytes()
        {
            // This check runs outside the try block, so a missing file raises the check's own
            // exception instead of being wrapped a second time.
            ValidateAndThrow();
            try
            {
                // The memory stream collects the whole content before ToArray copies it out as one
                // array.
                using (var fileStream = new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var memoryStream = new MemoryStream())
                {
                    fileStream.CopyTo(memoryStream);
                    return memoryStream.ToArray();
                }
            }
            catch (Exception e)
            {
                throw new FileSystemOperationException(e.Message, e);
            }
        }
        
        /// <inheritdoc />
        public void WriteBytes(byte[] data)
        {
            try
            {
                // Creates the file or replaces its whole content; no existence check is made.
                File.WriteAllBytes(Path, data);
            }
            catch (Exception e)
            {
                throw new FileSystemOperationException(e.Message, e);
            }
        }

        /// <inheritdoc />
        public void Move(IFile target)
        {
            // A target of any other IFile type becomes null after the cast, and
            // ThrowIfNullOrUnsupported rejects it with an ArgumentException.
            Move(target as DiskFile);
        }
        
        private void Move(DiskFile target)
        {
            ValidateAndThrow();
            ThrowIfNullOrUnsupported(target);
            File.Move(Path, target.Path);
        }

        public void Copy(IFile target)
        {
            Copy(target as DiskFile);
        }
        
        private void Copy(DiskFile target)
        {
            ValidateAndThrow();
            ThrowIfNullOrUnsupported(target);
            File.Copy(Path, target.Path);
        }

        /// <inheritdoc />
        public void Delete()
        {
            try
            {
                // A missing file makes Delete a no-op, so calling it twice succeeds.
                if (!Exists()) return;
                File.Delete(Path);
            }
            catch (Exception e)
            {
                // The failure is logged before it is rethrown, so it is recorded even if the
                // caller swallows the exception.
                Log.Error("Failed to delete file `" + Path + "`.", e);
                throw new FileSystemOperationException("Failed to delete file `" + Path + "`.", e);
            }
        }

        public DateTime GetCreationTime()
        {
            return File.GetCreationTime(Path);
        }

        public void SetCreationTime(DateTime time)
        {
            File.SetCreationTime(Path, time);
        }

        public DateTime GetLastWriteTime()
        {
            return File.GetLastWriteTime(Path);
        }

        public void SetLastWriteTime(DateTime time)
        {
            File.SetLastWriteTime(Path, time);
        }

        /// <inheritdoc />
        public long GetLength()
        {
            ValidateAndThrow();
            return new FileInfo(Path).Length;
        }

        private void ValidateAndThrow()
        {
            if (!Exists())
                throw new FileSystemOperationException("The file " + Path + " does not exist.");
        }

        private static void ThrowIfNullOrUnsupported(DiskFile target)
        {
            if (target == null)
            {
                throw new ArgumentException("The given target file type is not supported.",
                    nameof(target));
            }
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return Path;
        }

        /// <inheritdoc />
        public bool Equals(IFile other)
        {
            return Equals(other as DiskFile);
        }

        /// <inheritdoc />
        public bool Equals(DiskFile other)
        {
            if (other == null)
            {
                return false;
            }

            // The ordinal comparison ignores case, so C:\Data\A.txt and c:\data\a.txt count as the
            // same file; paths are compared as given and relative forms are not normalised.
            return string.Equals(Path, other.Path, StringComparison.OrdinalIgnoreCase);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The runtime types must match exactly, so this overload never treats a DiskFile as
            // equal to an instance of a subclass.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((DiskFile)obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Uses the same case-insensitive comparer as Equals so equal paths hash alike; a null
            // path hashes to 0.
            return Path == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(Path);
        }
    }
}
