namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using log4net;
    using log4net.Appender;
    using NormeRex.Desktop.Logging;
    using NormeRex.Desktop.Nivo.Launcher.Configuration;
    using NormeRex.Desktop.Nivo.Launcher.Models;
    using NormeRex.Desktop.Nivo.Launcher.ViewModels;
    using NormeRex.Desktop.QuickProtocolEditor.ViewModels;
    using NormeRex.PlugIns.Configuration;
    using Xunit;
    using ILog = NormeRex.PlugIns.Logging.ILog;

    /// <summary>
    /// The Nivo launcher's saved protocol list and workflows and the Quick Protocol Editor's protocol
    /// selection, beneath their screens.
    /// </summary>
    [Collection("log4net")]
    public class QuickEditorAndNivoTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "qpe-" + Guid.NewGuid().ToString("N"));

        public QuickEditorAndNivoTests()
        {
            // Keeps Log's fallback from writing into the machine's shared application data.
            var repository = LogManager.GetRepository(typeof(Log).Assembly);
            if (!repository.Configured)
                log4net.Config.BasicConfigurator.Configure(repository, new MemoryAppender());
        }

        public void Dispose()
        {
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
        }

        [Fact]
        public void NivoLauncherReadsTheProtocolListAndWorkflowsItSaved()
        {
            var assayData = new Folders(folder);
            var provider = new FileNivoSettingsProvider(assayData);
            // Measure and export has no Launch attribute; the other two carry MAA (with a protocol) or NPW.
            provider.Save(new NivoLauncher
            {
                Measurement = new[]
                {
                    new NivoLauncherMeasurement { Name = "ELISA" },
                    new NivoLauncherMeasurement { Name = "Luminescence", LaunchSpecified = true, Launch = NivoLauncherMeasurementLaunch.MAA, Protocol = "lum.assay-protocol" },
                    new NivoLauncherMeasurement { Name = "Fluorescence", LaunchSpecified = true, Launch = NivoLauncherMeasurementLaunch.NPW },
                }
            });
            Assert.True(File.Exists(Path.Combine(folder, "Settings", FileNivoSettingsProvider.SettingsFileName)));

            var protocols = provider.Load().Measurement.Select(m =>
            {
                var protocol = new ProtocolViewModel(assayData, m.Name);
                protocol.ApplyConfig(m);
                return protocol;
            }).ToList();

            Assert.Equal(new[] { "ELISA", "Luminescence", "Fluorescence" }, protocols.Select(p => p.Name));
            Assert.Equal(new[] { Workflow.MeasureAndExport, Workflow.LaunchProtocol, Workflow.LaunchNPW }, protocols.Select(p => p.GetWorkflow()).ToArray());
            Assert.Equal("lum.assay-protocol", protocols[1].NormeRexProtocolName);
        }

        [Fact]
        public void NivoLauncherWithoutSettingsFileHasNoProtocols()
        {
            var settings = new FileNivoSettingsProvider(new Folders(folder)).Load();

            Assert.NotNull(settings.Measurement);
            Assert.Empty(settings.Measurement);
        }

        [Fact]
        public void ChangingAProtocolsWorkflowReportsTheConfigurationToSave()
        {
            var protocol = new ProtocolViewModel(new Folders(folder), "ELISA");
            protocol.ApplyConfig(new NivoLauncherMeasurement { Name = "ELISA", LaunchSpecified = true, Launch = NivoLauncherMeasurementLaunch.MAA, Protocol = "a.assay-protocol" });
            var reported = new List<NivoLauncherMeasurement>();
            protocol.ConfigurationChanged += (sender, configuration) => reported.Add(configuration);

            protocol.IsMeasureAndExport = true;

            // Back to measure and export: no Launch attribute, and the protocol path is no longer written.
            var saved = Assert.Single(reported);
            Assert.False(saved.LaunchSpecified);
            Assert.Null(saved.Protocol);
            Assert.False(protocol.IsLaunchProtocol);
        }

        [Fact]
        public void QuickProtocolEditorLaunchesOnlyAnExistingAssayProtocolFile()
        {
            Directory.CreateDirectory(folder);
            var protocolFile = Path.Combine(folder, "run.assay-protocol");
            File.WriteAllText(protocolFile, "package");
            var otherFile = Path.Combine(folder, "run.xml");
            File.WriteAllText(otherFile, "package");

            using (var container = new LoggingContainer())
            {
                var selection = new ProtocolSelectionViewModel(container) { ErrorMessage = "Unable to load the package file." };

                selection.ProtocolFilePath = otherFile;
                Assert.False(selection.CanLaunch);
                Assert.Equal("* The protocol filename must use an .assay-protocol file extension.", selection[nameof(selection.ProtocolFilePath)]);
                // A new path clears the error of the last launch attempt.
                Assert.False(selection.IsErrorMessageVisible);

                selection.ProtocolFilePath = Path.Combine(folder, "missing.assay-protocol");
                Assert.False(selection.CanLaunch);

                selection.ProtocolFilePath = protocolFile;
                Assert.True(selection.CanLaunch);
            }
        }

        [Fact]
        public void ANivoSessionClosedBeforeItsBrowserStartedEnds()
        {
            // The launcher is closed before any Nivo page was opened: no driver ran, so it wrote no log.
            var log = new Log();
            var session = new NormeRex.Desktop.Nivo.Automation.Session(AnswerFakes.Fake<NormeRex.Desktop.Nivo.Automation.INivoPages>(),
                new NormeRex.Desktop.Nivo.Automation.SessionSettings(folder, "user", false, false), new NormeRex.Desktop.IO.FileStorage(log), log);

            session.Dispose();
        }

        private class LoggingContainer : DependencyContainer
        {
            public LoggingContainer()
            {
                RegisterSingleton<ILog, Log>();
            }
        }

        /// <summary>The data folders of a test installation under one root.</summary>
        private class Folders : IAssayData
        {
            private readonly string root;

            public Folders(string root) => this.root = root;

            public string DataRootFilePath { get => root; set => throw new NotSupportedException(); }
            public string UsersDataRootFilePath { get => root; set => throw new NotSupportedException(); }
            public bool IsDataRootConfigured { get => true; set => throw new NotSupportedException(); }
            public string ProtocolsFolderPath => Path.Combine(root, "Protocols");
            public string MeasurementsFolderPath => Path.Combine(root, "Measurements");
            public string LayoutsFolderPath => Path.Combine(root, "Layouts");
            public string ReportsFolderPath => Path.Combine(root, "Reports");
            public string ResultsFolderPath => Path.Combine(root, "Results");
            public string XsltFolderPath => Path.Combine(root, "Xslt");
            public string TweaksFolderPath => Path.Combine(root, "Tweaks");
            public string QualityControlFolderPath => Path.Combine(root, "QualityControl");
            public string CurvesFolderPath => Path.Combine(root, "Curves");
            public string SettingsFolderPath => Path.Combine(root, "Settings");
            public string ScriptsFolderPath => Path.Combine(root, "Scripts");
            public string ScriptsLogsFolderPath => Path.Combine(root, "ScriptsLogs");
            public void InitDataRoot(string rootPath) => throw new NotSupportedException();
            public string GetFileFilter(string folderPath) => throw new NotSupportedException();
            public IEnumerable<string> GetPageNames() => throw new NotSupportedException();
        }
    }
}
