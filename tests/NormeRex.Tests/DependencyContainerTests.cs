namespace NormeRex.Tests
{
    using System;
    using System.IO;
    using System.Xml.Linq;
    using log4net;
    using log4net.Appender;
    using log4net.Util;
    using NormeRex.Desktop.Configuration;
    using NormeRex.Desktop.Logging;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.Logging;
    using Xunit;
    using ILog = NormeRex.PlugIns.Logging.ILog;

    /// <summary>
    /// A program's container (like Bootstrap's DesktopContainer) and the desktop's log4net logger.
    /// The tests share log4net's global configuration, so they run one after the other.
    /// </summary>
    [Collection("log4net")]
    public class DependencyContainerTests
    {
        public DependencyContainerTests()
        {
            // Keeps Log's fallback from writing into the machine's shared application data.
            var repository = LogManager.GetRepository(typeof(Log).Assembly);
            if (!repository.Configured)
                log4net.Config.BasicConfigurator.Configure(repository, new MemoryAppender());
        }

        private class ProgramContainer : DependencyContainer
        {
            public ProgramContainer(INormeRexDesktopLocations locations)
            {
                RegisterInstance(locations);
                RegisterSingleton<ILog, Log>();
                RegisterSingleton<ILoggerConfiguration, Log4NetConfiguration>();
                RegisterSingleton<ILogInitializer, LogInitializer>();
                RegisterFactory<LoggerOptions>(c => new LoggerOptions(LogLevel.Detailed));
            }
        }

        [Fact]
        public void ProgramContainerResolvesTheLoggerItRegisters()
        {
            using (var container = new ProgramContainer(new Locations(Path.GetTempPath(), Path.GetTempPath())))
            {
                var log = container.Resolve<ILog>();
                Assert.IsType<Log>(log);
                Assert.Same(log, container.Resolve<ILog>());
                Assert.IsType<LogInitializer>(container.Resolve<ILogInitializer>());
                Assert.NotSame(container.Resolve<LoggerOptions>(), container.Resolve<LoggerOptions>());
                Assert.Same(container, container.Resolve<IDependencyContainer>());

                using (var child = container.CreateChildContainer())
                {
                    Assert.Same(log, child.Resolve<ILog>());
                    Assert.Same(child, child.Resolve<IDependencyContainer>());

                    child.RegisterInstance(new LoggerOptions(LogLevel.Verbose));
                    Assert.Equal(LogLevel.Verbose, child.Resolve<LoggerOptions>().Level);
                    Assert.Equal(LogLevel.Detailed, container.Resolve<LoggerOptions>().Level);
                }
            }
        }

        [Fact]
        public void MissingDependencyIsReported()
        {
            using (var container = new DependencyContainer())
            {
                container.RegisterSingleton<ILoggerConfiguration, Log4NetConfiguration>();

                Assert.Null(container.ResolveOrDefault<ILog>());
                var exception = Assert.Throws<MissingDependencyException>(() => container.Resolve<ILoggerConfiguration>());
                Assert.NotNull(exception.InnerException);
            }
        }

        [Fact]
        public void LoggerWritesThroughLog4NetToTheConfiguredFile()
        {
            var root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var data = Directory.CreateDirectory(Path.Combine(root, "data")).FullName;
            var installation = Directory.CreateDirectory(Path.Combine(root, "installation")).FullName;
            var logFile = Path.Combine(data, "NormeRexDesktop.log");
            File.WriteAllText(Path.Combine(installation, "NormeRexLogging.config"),
                "<log4net><appender name=\"file\" type=\"log4net.Appender.FileAppender\">" +
                $"<file value=\"{logFile}\" /><layout type=\"log4net.Layout.PatternLayout\">" +
                "<conversionPattern value=\"%level (%property{appId}) %message%newline\" /></layout></appender>" +
                "<root><level value=\"INFO\" /><appender-ref ref=\"file\" /></root></log4net>");
            try
            {
                using (var container = new ProgramContainer(new Locations(data, installation)))
                {
                    // The template is copied beside the logs, and the level is set in the copy.
                    var configuration = container.Resolve<ILoggerConfiguration>();
                    configuration.Configure(new LoggerOptions(LogLevel.Verbose));
                    Assert.Equal(LogLevel.Verbose, configuration.GetCurrent().Level);

                    container.Resolve<ILogInitializer>().Init("Tests");
                    container.Resolve<ILog>().Trace("Trace entry.");
                    // The configuration line the programs log at start; a failed hardware query gives its fallback text
                    container.Resolve<ILog>().Debug(ConfigurationLogBuilder.Build());
                }

                LogManager.ResetConfiguration();
                var text = File.ReadAllText(logFile);
                Assert.Contains("INFO (Tests (", text);
                Assert.Contains("Logger initialized for Tests.", text);
                Assert.Contains("TRACE (Tests (", text);
                Assert.Contains("App name: NormeRex.Tests, OC: ", text);
            }
            finally
            {
                LogManager.ResetConfiguration();
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void TheDefaultLoggingConfigurationIsWrittenFromTheLibraryOnFirstUseAndItsLevelSet()
        {
            var root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var data = Directory.CreateDirectory(Path.Combine(root, "data")).FullName;
            var installation = Directory.CreateDirectory(Path.Combine(root, "installation")).FullName;
            try
            {
                // No template in the installation folder: the library's own configuration is written beside the logs.
                var configuration = new Log4NetConfiguration(new Log(), new Locations(data, installation));
                configuration.Configure(new LoggerOptions(LogLevel.Verbose));
                Assert.Equal(LogLevel.Verbose, configuration.GetCurrent().Level);
                configuration.Configure(new LoggerOptions(LogLevel.None));
                Assert.Equal(LogLevel.None, configuration.GetCurrent().Level);

                // Its one appender writes the log where the programs' logs are collected from.
                var file = XDocument.Load(Path.Combine(data, "NormeRexLogging.config")).Root.Element("appender").Element("file").Attribute("value").Value;
                var programData = new MADLocations(new MemoryStorage()).CommonAppData;
                Assert.Equal(Path.GetFullPath(Path.Combine(programData, "NormeRexDesktop.log")), Path.GetFullPath(new PatternString(file).Format()));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        private class Locations : INormeRexDesktopLocations
        {
            public Locations(string commonAppData, string installationFolder)
            {
                CommonAppData = commonAppData;
                InstallationFolder = installationFolder;
            }

            public string CommonAppData { get; }
            public string InstallationFolder { get; }
            public string LocalAppData => null;
            public string AssayDataConfigFilePath => null;
            public string ExplorerAppPath => null;
            public string AnalysisAppPath => null;
            public string AnalysisLauncherAppPath => null;
            public string LayoutEditorAppPath => null;
            public string SecurityBackupAppPath => null;
            public string SecurityWizardAppPath => null;
            public string SecuritySummaryAppPath => null;
            public string SecurityManagementAppPath => null;
            public string ProtocolEditorAppPath => null;
            public string ExportMethodsFolderPath => null;
            public string ImportMethodsFolderPath => null;
            public string PrecannedDataFolder => null;
            public string WocFolder => null;
            public string HelpFolder => null;
            public string PluginsFolder => null;
        }
    }
}
