namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using log4net;
    using log4net.Appender;
    using NormeRex.Desktop.Explorer.Helpers;
    using NormeRex.Desktop.Explorer.Launch;
    using NormeRex.Desktop.Logging;
    using NormeRex.Desktop.Nivo.Automation;
    using NormeRex.Desktop.Shared;
    using NormeRex.PlugIns.Configuration;
    using Xunit;

    /// <summary>
    /// The Explorer's start: its container over NormeRexDesktopContainer, as its App builds it, with the
    /// services of its jobs that Mono can load (the main window, the file explorer, the folder step and the bootstrapper
    /// name WPF types), and the engine beneath the file explorer that refreshes its folder view.
    /// </summary>
    [Collection("log4net")]
    public class ExplorerStartTests
    {
        public ExplorerStartTests()
        {
            // Keeps Log's fallback from writing into the machine's shared application data.
            var repository = LogManager.GetRepository(typeof(Log).Assembly);
            if (!repository.Configured)
                log4net.Config.BasicConfigurator.Configure(repository, new MemoryAppender());
        }

        [Fact]
        public void TheExplorersServicesAreMadeFromTheDesktopContainerItsContainerExtends()
        {
            // NormeRexExplorerContainer's constructor registers the App, the main window and the file explorer (WPF types)
            // and cannot run under Mono; its other services are made here as it makes them, from NormeRexDesktopContainer.
            using (var container = new NormeRexDesktopContainer())
            {
                Assert.NotNull(container.Resolve<PortableSettingsProvider>());
                Assert.NotNull(container.Resolve<WindowSingleInstanceEngine>());

                // The Nivo page's home is the explorer settings' main Nivo address.
                var settings = container.Resolve<IExplorerSettings>();
                var pages = (INivoPages)Activator.CreateInstance(
                    typeof(SearchEngine).Assembly.GetType("App.PackageSignatures.NivoPages", true), settings);
                Assert.Equal(settings.NivoUrlMain, pages.GetHome());
            }
        }

        [Fact]
        public void FolderChangesInQuickSuccessionRefreshTheFileExplorerOnceForTheLastFile()
        {
            // As the file explorer makes it: 400 ms of visual feedback before the view is refreshed.
            using (var engine = new DelayOperationEngine(400))
            using (var refreshed = new CountdownEvent(1))
            {
                var paths = new List<object>();
                engine.Elapsed += path =>
                {
                    lock (paths)
                        paths.Add(path);
                    refreshed.Signal();
                };

                engine.Restart(@"C:\Data\Results\run 1.assay-results");
                engine.Restart(@"C:\Data\Results\run 2.assay-results");

                Assert.True(refreshed.Wait(5000));
                Thread.Sleep(600);
                lock (paths)
                    Assert.Equal(new object[] { @"C:\Data\Results\run 2.assay-results" }, paths);
            }
        }
    }
}
