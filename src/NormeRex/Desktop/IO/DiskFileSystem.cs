using System;
using Core;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Desktop.IO
{
    /// <inheritdoc />
    /// <summary>
    /// Provides basic support to our disk based file system.
    /// </summary>
    public class DiskFileSystem : MarshalByRefObject, IFileSystem
    {
        private readonly IKnownFolders _knownFolders;
        private readonly ILog _log;

        /// <summary>
        /// Instantiates an instance of the <see cref="DiskFileSystem"/> class.
        /// </summary>
        /// <param name="log"></param>
        /// <exception cref="ArgumentNullException">
        /// <code>log</code>
        /// cannot be <code>null</code>.
        /// </exception>
        public DiskFileSystem(ILog log)
        {
            // Checked before use because KnownFoldersProvider also rejects a null log.
            _log = log ?? throw new ArgumentNullException(nameof(log));
            _knownFolders = new KnownFoldersProvider(Log);
        }

        /// <inheritdoc />
        public IKnownFolders KnownFolders => _knownFolders;

        private ILog Log => _log;

        /// <inheritdoc />
        public IFolder GetFolder(string address) => new DiskFolder(Log, address);

        /// <inheritdoc />
        public IFile GetFile(string address) => new DiskFile(Log, address);
    }
}
