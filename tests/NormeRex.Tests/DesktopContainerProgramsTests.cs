namespace NormeRex.Tests
{
    using System;
    using System.IO;
    using log4net;
    using log4net.Appender;
    using NormeRex.Desktop.Logging;
    using NormeRex.Desktop.QuickProtocolEditor.Core;
    using NormeRex.Desktop.QuickProtocolEditor.Helpers;
    using NormeRex.Desktop.QuickProtocolEditor.ViewModels;
    using NormeRex.Desktop.Shared;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Logging;
    using NormeRex.PlugIns.Notifications;
    using NormeRex.PlugIns.Security;
    using Xunit;
    using ILog = NormeRex.PlugIns.Logging.ILog;

    /// <summary>
    /// The programs' containers: NormeRexDesktopContainer as the Security Management start builds it, and the
    /// Quick Protocol Editor's, which its App builds, with the services their jobs resolve that Mono can load. The
    /// licence validator, the message box manager, the security client and configurator (and what is made from them: the editor's
    /// LayoutManager, the assay data, the application context) name WPF's Window in their members and cannot load here.
    /// </summary>
    [Collection("log4net")]
    public class DesktopContainerProgramsTests : IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public DesktopContainerProgramsTests()
        {
            // Keeps Log's fallback from writing into the machine's shared application data.
            var repository = LogManager.GetRepository(typeof(Log).Assembly);
            if (!repository.Configured)
                log4net.Config.BasicConfigurator.Configure(repository, new MemoryAppender());
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>As the editor's App makes it (the class is internal to the library).</summary>
        private static IDependencyContainer QuickProtocolEditorContainer() =>
            (IDependencyContainer)Activator.CreateInstance(
                typeof(LayoutManager).Assembly.GetType("Conversions.QuickProtocolEditorContainer", true), true);

        [Fact]
        public void SecurityManagementRegistersItsConfigurationOverTheContainersDefault()
        {
            using (var container = new NormeRexDesktopContainer())
            {
                // As the Security Management start's Main does before its first Resolve.
                container.RegisterInstance(ApplicationConfiguration.CreateManagement("NormeRex Desktop Security Management"));

                var configuration = container.Resolve<ApplicationConfiguration>();
                Assert.Equal("NormeRex Desktop Security Management", configuration.Name);
                Assert.True(configuration.IsManagement);
                Assert.False(configuration.IsAnonymousAllowed);
                Assert.NotNull(container.Resolve<INotificationService>());
                Assert.NotNull(container.Resolve<ILogInitializer>());
                Assert.Same(container.Resolve<ILog>(), container.Resolve<ILog>());
            }
        }

        [Fact]
        public void QuickProtocolEditorStartedWithAMissingProtocolSaysWhereItLooked()
        {
            using (var container = QuickProtocolEditorContainer())
            {
                // The selection window's view model, which the workflow opens after this refusal.
                Assert.NotNull(container.Resolve<ProtocolSelectionViewModel>());
                var path = Path.Combine(folder, "ELISA.assay-protocol");

                Assert.False(QuiPeDataHubHelper.TryInitializeDataHub(container, path, out var message));
                Assert.Equal($"Assay package file does not exist at \"{path}\"", message);
            }
        }

        [Fact]
        public void QuickProtocolEditorRefusesAFileThatIsNoProtocolPackage()
        {
            using (var container = QuickProtocolEditorContainer())
            {
                var path = Path.Combine(folder, "notes.assay-protocol");
                File.WriteAllText(path, "not a package");

                Assert.False(QuiPeDataHubHelper.TryInitializeDataHub(container, path, out var message));
                Assert.Equal("Assay package file is invalid or damaged and could not be read.", message);
            }
        }
    }
}
