/*
 * Exposes an IAnalysisPollingConfigurator through the IFolderWatcher interface by turning a
 * watched folder and a process description into a polling snippet. Instances come only from
 * Create, which returns null for a null configurator instead of throwing. CreateSnippet passes the
 * folder's path, subfolder flag and filter, then the process's paths, exit setting and parameters,
 * to the configurator in that order.
 */
namespace FolderPoll
{
    using System;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Interfaces.Desktop;

    internal class FolderWatcherAdapter : IFolderWatcher
    {
        private readonly IAnalysisPollingConfigurator _legacyConfigurator;

        private FolderWatcherAdapter(IAnalysisPollingConfigurator legacyConfigurator)
        {
            IAnalysisPollingConfigurator configurator;

            if ((configurator = legacyConfigurator) == null)
                throw new ArgumentNullException("legacyConfigurator");

            this._legacyConfigurator = configurator;
        }

        /// <summary>
        /// Callers must check the result for null, since a null configurator yields no adapter.
        /// </summary>
        public static FolderWatcherAdapter Create(IAnalysisPollingConfigurator legacyConfigurator)
            => legacyConfigurator is null ? null : new FolderWatcherAdapter(legacyConfigurator);

        private IAnalysisPollingConfigurator LegacyConfigurator => this._legacyConfigurator;

        public string CreateSnippet(WatchedFolder folder, ProcessToLaunch process)
            => this.LegacyConfigurator.GetAnalysisPollingSnippet(folder.FolderPath, folder.IncludeSubFolders, folder.Filter, process.FilePath, process.ExePath, process.Exit, process.Parameters);
    }
}
