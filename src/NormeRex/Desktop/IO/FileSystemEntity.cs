using System;
using System.IO;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Desktop.IO
{
    /// <inheritdoc />
    /// <summary>
    /// Represents a generic file system entity (File/Directory).
    /// </summary>
    [Serializable]
    internal abstract class FileSystemEntity : IFileSystemEntity
    {
        protected FileSystemEntity(ILog log, string path)
        {
            Log = log ?? throw new ArgumentNullException(nameof(log));
            Path = path;
            // Blank or null paths are kept as the name unchanged instead of being passed to
            // GetFileName.
            Name = string.IsNullOrWhiteSpace(path) ? path : System.IO.Path.GetFileName(path);
        }

        protected ILog Log { get; }
        public abstract bool Exists();

        /// <inheritdoc />
        /// <summary>
        /// The complete path, may be relative, of the file system entity.
        /// </summary>
        public string Path { get; }

        /// <inheritdoc />
        public string Name { get; }
    }
}
