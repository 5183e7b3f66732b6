namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using NormeRex.Data;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.FolderPoll;
    using NormeRex.Desktop.Launcher;
    using NormeRex.Desktop.Logging;
    using NormeRex.Factory;
    using PlugInFactory = NormeRex.Factory.PlugInFactory;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.External;
    using NormeRex.PlugIns.ImportMethod;
    using NormeRex.PlugIns.Launcher;
    using NormeRex.PlugIns.Notifications;
    using NormeRex.WebDesktopCommon;
    using NormeRex.WebDesktopCommon.Layout;
    using Xunit;

    public class LaunchersAndImportContractsTests
    {
        [Fact]
        public void CustomImportResultIsTakenOverAsACustomMeasurementsImportWithItsOwnMetadataCopy()
        {
            var metaData = new[] { new MetaData("Instrument", "Inst", "Reader 1") };
            var custom = new CustomImportResult(metaData, "raw", null, new[] { "Plate 1" }, null, "Custom reader");

            var result = new ImportResult(custom, null, "Reader.dll");
            metaData[0] = new MetaData("Changed", "C", "x");

            Assert.True(result.Success);
            Assert.Equal(ImportMethod.Custom, result.ImportedMethod);
            Assert.Equal(DataType.Measurements, result.ImportedType);
            Assert.Equal("Instrument", result.MetaData.Single().LongName);
            Assert.Equal(new[] { "Plate 1" }, result.ContainerIDs);
            Assert.Equal("Reader.dll", result.ImportedMethodImplementation);
            var failed = new MisInvalidConfigurationImportResult("no MIS configuration");
            Assert.False(failed.Success);
            Assert.Equal(ImportMethod.MIS, failed.ImportedMethod);
            Assert.Equal(DataType.None, failed.ImportedType);
        }

        [Fact]
        public void LayoutOfAnAssayIsValidatedAgainstTheRulesOfItsMicroplateSection()
        {
            const string assay = "<assay><sections><section id='microplate'><microplate height='1' width='5' eraseOnly='false'><default>1</default>"
                + "<sampleType Id='1' Name='Unused' /><sampleType Id='2' Name='Standard' /><sampleType Id='5' Name='Unknown' />"
                + "<Rules><rule typeId='2' numGroups='2' numReplicates='2' /><rule typeId='5' matchGroupsInTypeId='2' /></Rules></microplate></section></sections></assay>";

            var population = XmlDocumentAssayBase.GetLayoutEditorPopulation(assay);

            Assert.Equal(5, population.Width);
            Assert.Equal(3, population.SampleTypes.Count);
            Assert.Equal("curve", population.CurveSelection);
            var error = LayoutValidation.Validate(Editor(5, 1, Pos(2, 1), Pos(2, 1), Pos(2, 2), Pos(5, 1), Pos(5, 2)), population).Single();
            Assert.Equal(ValidationError.ErrorType.RuleFailed, error.Type);
            Assert.Equal(2, error.Rule.TypeId);
            Assert.Equal("2 replicates are required in each group of Standard, but group Standard2 has 1.", error.Message);
            Assert.Equal("Unknown has 1 groups, but must have as many as Standard, which has 2.",
                LayoutValidation.Validate(Editor(5, 1, Pos(2, 1), Pos(2, 1), Pos(2, 2), Pos(2, 2), Pos(5, 1)), population).Single().Message);
            population.Rules.RemoveAll(r => r.TypeId == 5);
            Assert.Empty(LayoutValidation.Validate(Editor(5, 1, Pos(2, 1), Pos(2, 1), Pos(2, 2), Pos(2, 2), Pos(1, 0)), population));
            Assert.Empty(LayoutValidation.Validate(Editor(5, 1, Pos(2, 2), Pos(2, 2), Pos(2, 3), Pos(2, 3), Pos(1, 0)), population));
            Assert.Equal(ValidationError.ErrorType.InvalidLayout, LayoutValidation.Validate(Editor(2, 2, Pos(1, 0), Pos(1, 0), Pos(1, 0), Pos(1, 0)), population).Single().Type);
            Assert.Equal(ValidationError.ErrorType.InvalidLayout, LayoutValidation.Validate(Editor(5, 1, Pos(9, 1), Pos(1, 0), Pos(1, 0), Pos(1, 0), Pos(1, 0)), population).Single().Type);
        }

        [Fact]
        public void LayoutOfAPluginAssayIsReadFromTheMicroplateUnderItsAssay()
        {
            const string assay = "<assay analysis='plugin'><microplate><sampleLocationsList height='1' width='4' />"
                + "<surface><surfaceType>rack</surfaceType><rackMode>true</rackMode></surface><default>1</default>"
                + "<sampleTypes><sampleType Id='2' Name='Standard' /></sampleTypes></microplate></assay>";

            var population = XmlDocumentAssayBase.GetLayoutEditorPopulation(assay);

            Assert.Equal(4, population.Width);
            Assert.True(population.RackMode);
            Assert.True(population.EraseOnly);
            Assert.Equal("Standard", population.SampleTypes.Single().Name);
        }

        [Fact]
        public void FolderPollReportsAMissingInstallationAndRefusesOtherConfigurationsWithoutLaunching()
        {
            var folder = NewFolder();
            var log = new Log();
            IConfigurableProcess process = new FolderPollProcess(new FolderPollFolder(Path.Combine(folder, "absent")), new ProxyFactory(log), new PlugInFactory(), log);

            var notInstalled = process.ValidateCompatibility();
            Assert.True(notInstalled.IsApplicationAbsent);
            Assert.Contains("not currently installed", notInstalled.ErrorMessage);

            // A configuration of another process is refused before any snippet is made or the manager launched.
            Assert.True(process.Configure(new OtherConfiguration(), false).Result.IsVersionObsolete);
            Assert.True(process.Configure(null, true).Result.IsVersionObsolete);
            Assert.Empty(Directory.GetFiles(folder));
        }

        [Fact]
        public void FolderPollConfigurationIsMadeByItsConfiguratorAndWrittenByItsManager()
        {
            // Folder Poll's installation: its configurator and manager (stand-ins) and the common library it ships.
            var folder = NewFolder();
            var bin = AppDomain.CurrentDomain.BaseDirectory;
            File.Copy(Path.Combine(bin, "FolderPoll.Core.dll"), Path.Combine(folder, "FolderPoll.Core.dll"));
            File.Copy(Path.Combine(bin, "FolderPoll.Manager.exe"), Path.Combine(folder, "FolderPoll.Manager.exe"));
            File.Copy(Path.Combine(bin, "NormeRex.dll"), Path.Combine(folder, "NormeRex.Common.dll"));
            var log = new Log();
            IConfigurableProcess process = new FolderPollProcess(new FolderPollFolder(folder), new ProxyFactory(log), new PlugInFactory(), log);

            Assert.True(process.ValidateCompatibility().IsValid);
            var configuration = new FolderPollConfiguration(new WatchedFolder(Path.Combine(folder, "in"), true, "*.csv"),
                new ProcessToLaunch("Analysis.exe", "My Assay.assay-protocol", "/calculate", true));
            Assert.True(process.Configure(configuration, false).Result.IsValid);

            var written = System.Xml.Linq.XDocument.Load(Path.Combine(folder, "FolderPoll.config")).Root;
            var watch = written.Elements("Watch").Single(w => (string)w.Attribute("Folder") == Path.Combine(folder, "in"));
            Assert.Equal("*.csv", (string)watch.Attribute("Filter"));
            Assert.Equal("/calculate", (string)watch.Element("Process").Attribute("Parameters"));
            // Without the application opened afterwards, the manager is asked to start the service.
            Assert.Equal("true", (string)written.Attribute("Started"));
        }

        [Fact]
        public void PackageEditorsLaunchTheAnalysisProgramWithTheQuotedPackagePath()
        {
            if (Environment.OSVersion.Platform != PlatformID.Unix)
                return;
            var folder = NewFolder();
            var output = Path.Combine(folder, "args.txt");
            var program = Path.Combine(folder, "analysis.sh");
            File.WriteAllText(program, "#!/bin/sh\nprintf '%s|' \"$@\" > \"" + output + "\"\n");
            Process.Start("chmod", "+x \"" + program + "\"").WaitForExit();
            var package = Path.Combine(folder, "My Assay.assay-protocol");
            File.WriteAllText(package, "<assay/>");
            var notifications = new Notifications();
            IPackageEditors editors = new PackageEditors(notifications, new DesktopLocations(program), new Log());

            editors.LaunchAssayPackage(package, "/calculate");

            for (var i = 0; i < 100 && !(File.Exists(output) && File.ReadAllText(output).Length > 0); i++)
                Thread.Sleep(100);
            Assert.Equal(package + "|/calculate|", File.ReadAllText(output));
            Assert.Equal("Launching My Assay.assay-protocol...", notifications.Shown.Single().Item1);
        }

        [Fact]
        public void PackageEditorsRefuseUnsupportedAndMissingPackagesWithANotification()
        {
            var folder = NewFolder();
            var notifications = new Notifications();
            IPackageEditors editors = new PackageEditors(notifications, new DesktopLocations(Path.Combine(folder, "none")), new Log());

            editors.LaunchAssayPackage(Path.Combine(folder, "data.csv"));
            editors.LaunchAssayPackage(Path.Combine(folder, "missing.assay-results"));

            Assert.Equal("The given file data.csv is not supported.", notifications.Shown[0].Item1);
            Assert.Equal("The given assay results could not be found at the specified location.", notifications.Shown[1].Item1);
            Assert.All(notifications.Shown, n => Assert.Equal(NotificationType.Error, n.Item2));
            Assert.Throws<ArgumentNullException>(() => new PackageEditors(null, new DesktopLocations(folder), new Log()));
        }

        private static LayoutPos Pos(int typeId, int group) => new LayoutPos { TypeId = typeId, Group = group };

        private static SingleLayoutEditor Editor(int width, int height, params LayoutPos[] positions) => new SingleLayoutEditor
        {
            Width = width,
            Height = height,
            NumPositions = positions.Length,
            LayoutPositions = positions.Select(p => new LayoutPosEditor { LayoutPos = p }).ToList()
        };

        private static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "nrx-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        private class OtherConfiguration : IProcessConfiguration
        {
        }

        private class FolderPollFolder : MarshalByRefObject, IFolderPollLocations
        {
            public FolderPollFolder(string folder) { InstallationFolder = folder; }
            public string InstallationFolder { get; }
            public string LocalAppData => InstallationFolder;
            public string CommonAppData => InstallationFolder;
        }

        private class Notifications : INotificationService
        {
            public List<Tuple<string, NotificationType>> Shown { get; } = new List<Tuple<string, NotificationType>>();
            public NotificationOptions DefaultOptions { get; } = new NotificationOptions();
            public IDisposable Show(string content, string header = "NormeRex", NotificationType type = NotificationType.Information, NotificationOptions overrideOptions = null)
            {
                Shown.Add(Tuple.Create(content, type));
                return new MemoryStream();
            }
            public INotificationController ShowPuppet(string content, string header = "NormeRex", NotificationType type = NotificationType.Information, NotificationOptions overrideOptions = null) => throw new NotSupportedException();
            public void Dispose() { }
        }

        private class DesktopLocations : INormeRexDesktopLocations
        {
            public DesktopLocations(string analysisApp) { AnalysisAppPath = analysisApp; }
            public string AnalysisAppPath { get; }
            public string InstallationFolder => Path.GetDirectoryName(AnalysisAppPath);
            public string LocalAppData => InstallationFolder;
            public string CommonAppData => InstallationFolder;
            public string AssayDataConfigFilePath => null;
            public string ExplorerAppPath => null;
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
