namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using NormeRex.Data;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.Analysis.Core;
    using NormeRex.Desktop.Analysis.Package;
    using NormeRex.Desktop.IO;
    using NormeRex.Desktop.Logging;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.IO;
    using NormeRex.PlugIns.Packages;
    using Xunit;
    using static NormeRex.Tests.AnswerFakes;

    /// <summary>
    /// Jobs of the Analysis program on the data hub made as AnalysisJobs2Tests makes it:
    /// a protocol saved with the run details the hub builds for it (as the Protocol Wizard writes them) opened again, and
    /// the auto commands the Automation page stores marking the protocol as to be saved, and
    /// a results version that cannot be restored rolled back (the hub's version switch; the switch that succeeds applies
    /// the version's layout, whose audit entry goes through the security client, and is not run here, README).
    /// </summary>
    public class AnalysisSaveTests : IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void AProtocolWithTheRunDetailsItsBuilderWroteOpensInTheHubWithTheirLayout()
        {
            AssayRunDetails runDetails;
            using (var first = OpenProtocol("new", null, out var package))
            {
                // A protocol without run details: the hub builds them (AssayRunDetailsBuilder, which the Protocol
                // Wizard's CreateDefaultArd also writes a new protocol's default run details with).
                runDetails = first.Resolve<AssayProtocolDataHub>().GetRunDetails();
                package.Dispose();
            }
            Assert.Equal(AssayRunDetailsAssayUserDataLayoutType.TextualStringMatrix, runDetails.Assay.UserData.Layout.Type);
            runDetails.Assay.UserData.Layout.Data = "5,1,5,2,5,3,5,1,5,2,5,3";

            // The protocol saved with them, opened again: the hub reads their layout (LoadLayout).
            using (var second = OpenProtocol("saved", runDetails, out var package))
            {
                Assert.Equal("5,1,5,2,5,3,5,1,5,2,5,3", second.Resolve<AssayProtocolDataHub>().Layout.CurrentLayout.ConvertToCsvData());
                package.Dispose();
            }
        }

        [Fact]
        public void AutoCommandsStoredInTheProtocolMarkItAsToBeSaved()
        {
            using (var container = OpenProtocol("automation", null, out var package))
            {
                Assert.True(package.IsProtocolPackagePersisted);
                // As the Automation page stores the commands (AutoCommandsViewModel through the program's gateway).
                var operations = new NormeRex.CommandLine.Desktop.AnalysisArgumentsOperations();
                var gateway = (IAutoCommandsGateway)Activator.CreateInstance(
                    typeof(AssayProtocolDataHub).Assembly.GetType("ImportWizard.AutoCommandsGateway", true), package, operations);
                gateway.Set(operations.Parse(new[] { "/calc" }));

                Assert.True(gateway.Get().Calculate);
                Assert.False(package.IsProtocolPackagePersisted);
                package.Dispose();
            }
        }

        [Fact]
        public void AVersionWhoseProtocolCannotBeOpenedIsRolledBackToTheVersionShownBefore()
        {
            using (var container = OpenProtocol("versions", null, out var package))
            {
                var hub = container.Resolve<AssayProtocolDataHub>();
                // Two calculated versions, whose run notes are "first" and "second", as the calculation appends them.
                hub.UpdateRunDetailsNotes("first");
                hub.InitResultsPackage();
                package.AppendCalculatedVersion(Report("one"), null);
                hub.UpdateRunDetailsNotes("second");
                package.UpdateCurrentVersionFolder(hub.GetRunDetails(), true);
                package.AppendCalculatedVersion(Report("two"), null);
                var versions = package.Results.Versions.ToArray();
                var shown = hub.CurrentResultsVersion;
                // The first version's protocol is damaged in the results package.
                File.WriteAllText(versions[0].AssayProtocolFilePath, "not a package");

                // As the screen's ChangeVersion asks the hub for the version picked in its list (VersionSwitcher): its run
                // details are brought into the current version folder, its protocol does not open, and the steps taken
                // are run again with the version shown before.
                Assert.False(hub.UpdateCurrentVersion(versions[0], versions[1]));

                Assert.Same(shown, hub.CurrentResultsVersion);
                Assert.Equal("second", Path.Combine(package.CurrentVersionFolder, "default.assayRunDetails.xml").DeserializeFile<AssayRunDetails>().Assay.UserData.RunNotes.Notes);
                Assert.Equal(package.CurrentVersionFolder, Path.GetDirectoryName(package.Protocol.SourceFilePath));
                package.Dispose();
            }
        }

        private string Report(string text)
        {
            var path = Path.Combine(folder, "Elisa.report.xml");
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// The protocol of the command-line test (one of AssayPlugIns' analysis plug-ins, KineticCharts, on a 3x2 layout) with the
        /// default run details given (if any), opened as PackageLauncher.InitializeLaunch opens it and the data hub built on it.
        /// </summary>
        private IDependencyContainer OpenProtocol(string name, AssayRunDetails runDetails, out PackageContent package)
        {
            var content = Directory.CreateDirectory(Path.Combine(folder, name)).FullName;
            var layout = new UserLayoutType
            {
                LayoutDimensions = new UserLayoutTypeLayoutDimensions { Width = 3, Height = 2 },
                SampleTypes = new[] { new SampleType { Id = 5, Name = "Unknown" } },
                SingleLayoutLight = new UserLayoutTypeSingleLayoutLight
                {
                    NumPositions = 6,
                    LayoutPositions = Enumerable.Range(0, 6).Select(i => new UserLayoutTypeSingleLayoutLightLayoutPos { Id = i + 1, TypeId = 5, Group = 1 }).ToArray(),
                },
            };
            var assayXml = ModelSerializer.SerializeToString(new assay
            {
                name = "Elisa",
                version = "10.0",
                pluginAssembly = "AssayPlugIns",
                pluginClass = "AssayPlugIns.KineticCharts",
                Layouts = new assayLayouts { Width = 3, Height = 2, SampleTypes = layout.SampleTypes, Items = new object[] { layout } },
                Measurements = new[] { new Matrix { Id = "Raw1", Name = "Absorbance", Type = MatrixType.Endpoint } },
                sections = new[] { new assaySection { id = assaySectionID.PluginMeasurement, customName = "Absorbance" } },
            });
            File.WriteAllText(Path.Combine(content, "Elisa.assay.xml"), assayXml.Replace("<UserLayout>", "<UserLayout RawData=\"rawData/default.txt\">"));
            Directory.CreateDirectory(Path.Combine(content, "rawData"));
            File.WriteAllText(Path.Combine(content, "rawData", "default.txt"), "Plate 1\nAbsorbance\n0.1 0.2 0.3\n0.4 0.5 0.6\n");
            if (runDetails != null)
            {
                Assert.True(ModelSerializer.SerializeToFile(runDetails, Path.Combine(content, "default.assayRunDetails.xml")));
            }

            var container = new NormeRexAnalysisContainer();
            // As the program's App registers the parsed launch (here, with nothing given).
            container.RegisterInstance(container.Resolve<NormeRex.CommandLine.Desktop.AnalysisArgumentsOperations>().Parse(new string[0]));
            var log = new Log();
            var fileStorage = new FileStorage(log);
            var sandbox = (ISandbox)Activator.CreateInstance(typeof(FileStorage).Assembly.GetType("NormeRex.Desktop.IO.Sandbox", true), fileStorage, log, Path.Combine(folder, name + "-sandbox"));
            var packages = new NormeRex.Packages.AssayPackageManager(fileStorage, sandbox, log);
            var protocolFile = Path.Combine(folder, name + ".assay-protocol");
            packages.Pack(content, protocolFile);
            // The launcher's services; those naming WPF types (the security client, the context help) resolve to
            // nothing, the security operations answer as with Enhanced Security off.
            container.RegisterInstance<NormeRex.PlugIns.Logging.ILog>(log);
            container.RegisterInstance<IFileStorage>(fileStorage);
            container.RegisterInstance(sandbox);
            container.RegisterInstance<NormeRex.PlugIns.Packages.IAssayPackageManager>(packages);
            container.RegisterInstance((IProtectedFileOperations)Activator.CreateInstance(typeof(IProtectedFileOperations).Assembly.GetType("NormeRex.PlugIns.IO.TransparentFileOperations", true), true));
            container.RegisterInstance<IFileSystem>(new DiskFileSystem(log));
            container.RegisterInstance(Fake<IRecentItems>());
            container.RegisterInstance(Fake<IAssayData>(("get_ResultsFolderPath", _ => folder), ("get_ProtocolsFolderPath", _ => folder), ("get_CurvesFolderPath", _ => Path.Combine(folder, "Curves"))));
            container.RegisterInstance(Fake<NormeRex.PlugIns.Notifications.INotificationService>());
            container.RegisterInstance(Fake<NormeRex.PlugIns.Saam.ISaamProvider>());
            container.RegisterFactory<NormeRex.Desktop.Security.ISecurityManagerClient>(_ => null);
            container.RegisterInstance(Fake<NormeRex.Desktop.Security.IAuthorizedOperations>(("CanPerformOperation", _ => true)));
            container.RegisterInstance(Fake<NormeRex.PlugIns.Signatures.IElectronicSignatures>());
            container.RegisterFactory<NormeRex.PlugIns.Desktop.IContextHelp>(_ => null);
            // The user name macros' source takes the security client: it is left out of the macros, as the root source
            // leaves out a source that resolves to nothing.
            container.RegisterFactory<NormeRex.Macro.Desktop.SecurityMacroSource>(_ => null);

            package = new PackageContent(container, protocolFile);
            container.RegisterInstance(package);
            container.RegisterInstance<NormeRex.PlugIns.Packages.IAssayPackageContent>(package);
            container.RegisterInstance<IAssayPackageOperations>(package);
            Activator.CreateInstance(typeof(AssayProtocolDataHub), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { container }, null);
            return container;
        }
    }
}
