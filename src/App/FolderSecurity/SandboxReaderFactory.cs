/*
 * Creates FolderBackup objects for manager folders. Each CreateReader call asks the injected
 * sandbox builder to build a working sandbox from StringHolder.Value, then hands that sandbox to
 * FolderBackup together with the given folder and the shared log.
 */
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.IO;

namespace App.FolderSecurity
{
    internal class SandboxReaderFactory
    {
        private readonly ISandboxBuilder _sandboxBuilder;
        private readonly ILog _log;

        public SandboxReaderFactory(ISandboxBuilder sandboxBuilder, ILog log)
        {
            _sandboxBuilder = sandboxBuilder ?? throw new System.ArgumentNullException(nameof(sandboxBuilder));
            _log = log ?? throw new System.ArgumentNullException(nameof(log));
        }

        private ISandboxBuilder SandboxBuilder => _sandboxBuilder;
        private ILog Log => _log;

        public FolderBackup CreateReader(IFolder managerFolder)
        {
            ISandbox workingFolder = SandboxBuilder.Build(StringHolder.Value);

            return new FolderBackup(Log, managerFolder, workingFolder);
        }
    }
}
