/*
 * Exposes the current user's Personal folder as a disk folder, built once in the constructor with
 * the supplied log, which must not be null; as a MarshalByRefObject it can be reached by reference
 * across application domains.
 */
using System;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;

namespace Core
{
    internal class KnownFoldersProvider : MarshalByRefObject, IKnownFolders
    {
        private readonly ILog _log;
        private readonly IFolder _documents;

        public KnownFoldersProvider(ILog log)
        {
            this._log = log ?? throw new ArgumentNullException(nameof(log));
            _documents =
                new NormeRex.Desktop.IO.DiskFolder(Log, Environment.GetFolderPath(Environment.SpecialFolder.Personal));
        }

        private ILog Log => _log;
        public IFolder Documents => _documents;
    }
}
