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
    using Xunit;
    using static NormeRex.Tests.AnswerFakes;

    /// <summary>
    /// Jobs of the Analysis program on the data hub made as the command-line test makes
    /// it (AnalysisCommandLineTests): the results named by the protocol's results naming settings with the macros of the
    /// opened protocol. Saving the results or the protocol writes an audit entry through
    /// the security client, whose interface names WPF's Window, and is not run here (README).
    /// </summary>
    public class AnalysisJobs2Tests : IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void TheResultsAreNamedByTheProtocolsNamingSettingsWithTheMacrosOfTheOpenedProtocol()
        {
            // The naming the protocol keeps (as the naming editor saves it): a folder and a name made of macros.
            var naming = new FilePath { Folder = Path.Combine("[[[MyResultsFolder]]]", "[[[ProtocolName]]] runs"), FileName = "[[[ProtocolName]]] results" };
            using (var container = OpenProtocol(naming, out var package))
            {
                // As the hub's save to the default path asks for it (naming errors ignored).
                var path = package.GetResultsFilePath(true);

                // The first free indexed name in the folder made (which the program ends with Windows' separator).
                Assert.Equal(Path.Combine(folder, "Elisa runs", "Elisa results (1).assay-results"), path.Replace('\\', Path.DirectorySeparatorChar));
                package.Dispose();
            }
        }

        /// <summary>
        /// The protocol of the command-line test (one of AssayPlugIns' analysis plug-ins, KineticCharts, on a 3x2 layout) with the
        /// naming given, opened as PackageLauncher.InitializeLaunch opens it and the data hub built on it.
        /// </summary>
        private IDependencyContainer OpenProtocol(FilePath naming, out PackageContent package)
        {
            var content = Directory.CreateDirectory(Path.Combine(folder, "content")).FullName;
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
            Assert.True(ModelSerializer.SerializeToFile(naming, Path.Combine(content, "ResultsNaming.filepath.xml")));

            var container = new NormeRexAnalysisContainer();
            // As the program's App registers the parsed launch (here, with nothing given).
            container.RegisterInstance(container.Resolve<NormeRex.CommandLine.Desktop.AnalysisArgumentsOperations>().Parse(new string[0]));
            var log = new Log();
            var fileStorage = new FileStorage(log);
            var sandbox = (ISandbox)Activator.CreateInstance(typeof(FileStorage).Assembly.GetType("NormeRex.Desktop.IO.Sandbox", true), fileStorage, log, Path.Combine(folder, "sandbox"));
            var packages = new NormeRex.Packages.AssayPackageManager(fileStorage, sandbox, log);
            var protocolFile = Path.Combine(folder, "Elisa.assay-protocol");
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
            container.RegisterInstance(Fake<IAssayData>(("get_ResultsFolderPath", _ => folder), ("get_ProtocolsFolderPath", _ => folder)));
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
