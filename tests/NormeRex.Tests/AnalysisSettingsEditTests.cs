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
    /// The Analysis program's protocol settings edits, each from where its screen hands the edit
    /// to the data hub (the protocol opened as AnalysisJobs2Tests opens it). The screens' own view models do not run under
    /// Mono (README): the sample table's (SampleTableViewModel) editor is SeriesTableEditor, a WPF control; the
    /// sample types' (CheckableSampleTypeViewModel) holds a WPF brush and SampleTypeSelectionViewModel audits through the
    /// security client, whose interface names WPF's Window; the run details' (AssayRunDetailsViewModel) takes the
    /// message box manager, whose interface names WPF's Window; the developer XML is AnalysisViewModel.XmlSource.
    /// </summary>
    public class AnalysisSettingsEditTests : IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void TheSampleTablesEditedColumnIsWrittenIntoTheRunDetailsUnderItsTransform()
        {
            using (var container = OpenProtocol(out var package, out var hub))
            {
                // A sample table of the first transform, as a protocol's section gives it (the data type for which
                // SectionViewModelFactory makes SampleTableViewModel).
                var details = ParamTableDetails.Parse("NameTitle=Sample;DataTitle=Level;DataType=DoseReplicateSampleTableData;RowCount=LayoutGroups");
                details.Id = "Levels";
                details.TransNum = 1;

                // As the table's DataChanged hands the edited right column to the hub (ParamTableViewModel.TableEditor_DataChanged).
                hub.WriteRunDetailsTransformParameterData(details, new[] { "1", "2", "4" }, false);

                Assert.Equal(new[] { "1", "2", "4" }, hub.GetTransformParameterDataByHeader(details).Data);
                Assert.Contains("1,2,4", hub.GetRunDetails().Assay.UserData.TableData);
                package.Dispose();
            }
        }

        [Fact]
        public void TheSampleTypesEditedAreWrittenIntoTheProtocolsLayouts()
        {
            using (var container = OpenProtocol(out var package, out var hub))
            {
                // As SampleTypeSelectionViewModel.SaveSampleTypes hands the checked types (with Unused) to the hub.
                hub.UpdateConfigSampleTypes(new[]
                {
                    new SampleType { Id = 2, Name = "Standard", Colour = "Red" },
                    new SampleType { Id = 5, Name = "Unknown", Colour = "Blue" },
                    new SampleType { Id = 0, Name = "Unused", Colour = "White" },
                });

                var saved = ModelSerializer.DeserializeString<assay>(hub.ConfigXml);
                Assert.Equal(new[] { "Standard", "Unknown", "Unused" }, saved.Layouts.SampleTypes.Select(t => t.Name));
                package.Dispose();
            }
        }

        [Fact]
        public void AnEmptySampleTypeListLeavesTheProtocolsSampleTypes()
        {
            using (var container = OpenProtocol(out var package, out var hub))
            {
                hub.UpdateConfigSampleTypes(new SampleType[0]);

                Assert.Equal(new[] { "Unknown" }, ModelSerializer.DeserializeString<assay>(hub.ConfigXml).Layouts.SampleTypes.Select(t => t.Name));
                package.Dispose();
            }
        }

        [Fact]
        public void TheRunDetailsWindowGetsTheHubsRunDetailsAsXml()
        {
            using (var container = OpenProtocol(out var package, out var hub))
            {
                // As the run details window's Get fills its text (AssayRunDetailsViewModel.Get). Its Set applies the
                // edited text through the hub's ApplyRunDetails, whose change of layout writes an audit entry through the
                // security client (LayoutManager.UpdateCurrentLayout), whose interface names WPF's Window: not run here.
                var text = ModelSerializer.SerializeToString<AssayRunDetails>(hub.GetRunDetails());

                var details = ModelSerializer.DeserializeString<AssayRunDetails>(text);
                Assert.Equal("Elisa.assay-protocol", details.Assay.ProtocolOriginalFileName);
                Assert.NotNull(details.Assay.UserData);
                package.Dispose();
            }
        }

        [Fact]
        public void RunDetailsWithoutTheirUserDataAreRefusedAndTheHubKeepsItsOwn()
        {
            using (var container = OpenProtocol(out var package, out var hub))
            {
                var edited = hub.GetRunDetails();
                edited.Assay.UserData = null;

                Assert.Throws<ArgumentException>(() => hub.ApplyRunDetails(edited, false));
                Assert.NotNull(hub.GetRunDetails().Assay.UserData);
                package.Dispose();
            }
        }

        [Fact]
        public void TheDeveloperXmlSavedIsWrittenToTheProtocolFileAndReloaded()
        {
            using (var container = OpenProtocol(out var package, out var hub))
            {
                var reasons = new List<UpdateReason>();
                hub.XmlSourceUpdateRequired += (sender, reason) => reasons.Add(reason);

                // As AnalysisViewModel.XmlSource's setter saves the developer editor's text.
                var xml = hub.ConfigXml.Replace("name=\"Elisa\"", "name=\"Elisa 2\"");
                hub.SaveUpdatedConfigFile(xml, false);

                Assert.Equal("Elisa 2", hub.Assay.name);
                Assert.Contains("Elisa 2", File.ReadAllText(((NormeRex.PlugIns.Packages.IAssayPackageContent)package).Protocol.AssayXmlFilePath));
                Assert.Equal(UpdateReason.DataChanged, Assert.Single(reasons));
                package.Dispose();
            }
        }

        /// <summary>
        /// The protocol of the command-line test (one of AssayPlugIns' analysis plug-ins, KineticCharts, on a 3x2 layout), opened as PackageLauncher.InitializeLaunch opens it and the data hub built on it.
        /// </summary>
        private IDependencyContainer OpenProtocol(out PackageContent package, out AssayProtocolDataHub hub)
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
            hub = (AssayProtocolDataHub)Activator.CreateInstance(typeof(AssayProtocolDataHub), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { container }, null);
            return container;
        }
    }
}
