namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using System.Xml.Linq;
    using NormeRex.Data;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.Analysis.Core;
    using NormeRex.Desktop.DataImport;
    using NormeRex.Desktop.IO;
    using NormeRex.Desktop.Logging;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.DataImport;
    using NormeRex.PlugIns.ImportMethod;
    using NormeRex.PlugIns.IO;
    using Xunit;
    using ImportMethod = NormeRex.Data.Xml.ImportMethod;

    /// <summary>
    /// The Analysis program's import of a protocol's measurement file as its import runners do it:
    /// ImporterBase, the base of the runners the command line's and the protocol's imports go through,
    /// turns the protocol's import configuration into the import manager's configuration. The command line's
    /// /import-raw, /calc and /export-report on a protocol made for it: the hub opens the
    /// protocol with its analysis plug-in, the command line's file is found for its measurements, the plug-in calculates
    /// and the runner stores the report the launch asks to export, as far as Mono loads the program's classes (README).
    /// </summary>
    public class AnalysisCommandLineTests : IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void AnOlderProtocolsSingleCellsReferenceIsImportedAsItsRangeWithoutTheWorkbooksName()
        {
            ImportConfiguration given = null;
            var runner = Runner((source, configuration) => { given = configuration; return new ImportResult(ImportMethod.Cells, DataType.Measurements); });
            var config = new Import { Method = ImportMethod.Cells, CellsReference = "[plate1.xlsx]Sheet1!A1:H12" };

            var result = runner.PerformImport(ImportSetout.Valid(Target(), config, tryAllOnError: true), Source("plate1.xlsx"));

            Assert.True(result.Result.Success);
            Assert.Equal(ImportMethod.Cells, given.ImportMethod);
            Assert.Equal("Sheet1!A1:H12", given.Settings.CellsRange);
            Assert.True(given.TryAllOnError);
        }

        [Fact]
        public void AProtocolsImportScriptIsRunFromACopyOfItsFolderAndTheResultNamesTheProtocolsScript()
        {
            // The unpacked protocol holds its import script beside a file the script reads.
            var scripts = Directory.CreateDirectory(Path.Combine(folder, "protocol", "Scripts")).FullName;
            File.WriteAllText(Path.Combine(scripts, "import.qs"), "// script");
            File.WriteAllText(Path.Combine(scripts, "wells.txt"), "A1");
            string scriptRun = null;
            bool besideIt = false;
            var runner = Runner((source, configuration) =>
            {
                scriptRun = configuration.Settings.MISConfig.ImportScriptFilePath;
                besideIt = File.Exists(Path.Combine(Path.GetDirectoryName(scriptRun), "wells.txt"));
                return new ImportResult(ImportMethod.MIS, DataType.Measurements);
            });

            var result = runner.PerformImport(ImportSetout.Valid(Target(), new Import { Method = ImportMethod.MIS, ScriptFilePath = Path.Combine("Scripts", "import.qs") }), Source("plate1.csv"));

            Assert.NotEqual(Path.Combine(scripts, "import.qs"), scriptRun);
            Assert.Equal("import.qs", Path.GetFileName(scriptRun));
            Assert.True(besideIt);
            // The copy lived only for the import.
            Assert.False(File.Exists(scriptRun));
            Assert.Equal(Path.Combine("Scripts", "import.qs"), ((ImportResult)result.Result).ScriptFilePath);
        }

        [Fact]
        public void TheCommandLinesFileIsFoundAndTheProtocolsPlugInCalculatesTheReportTheRunnerStores()
        {
            var content = Directory.CreateDirectory(Path.Combine(folder, "content")).FullName;
            var layout = new UserLayoutType
            {
                LayoutDimensions = new UserLayoutTypeLayoutDimensions { Width = 3, Height = 2 },
                SampleTypes = new[] { new SampleType { Id = 1, Name = "Standard" }, new SampleType { Id = 5, Name = "Unknown" } },
                SingleLayoutLight = new UserLayoutTypeSingleLayoutLight
                {
                    NumPositions = 6,
                    LayoutPositions = Enumerable.Range(0, 6).Select(i => new UserLayoutTypeSingleLayoutLightLayoutPos { Id = i + 1, TypeId = i < 2 ? 1 : 5, Group = i % 2 + 1 }).ToArray(),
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
            // The protocol's example plate, which the package names on its layout.
            File.WriteAllText(Path.Combine(content, "Elisa.assay.xml"), assayXml.Replace("<UserLayout>", "<UserLayout RawData=\"rawData/default.txt\">"));
            Directory.CreateDirectory(Path.Combine(content, "rawData"));
            File.WriteAllText(Path.Combine(content, "rawData", "default.txt"), "Plate 1\nAbsorbance\n0.1 0.2 0.3\n0.4 0.5 0.6\n");
            var rawFile = Path.Combine(folder, "plate1.csv");
            File.WriteAllText(rawFile, "0.1,0.2,0.3\n0.4,0.5,0.6\n");
            using (var container = new NormeRex.Desktop.Analysis.Core.NormeRexAnalysisContainer())
            {
                // As the program's App registers the parsed launch.
                var launch = container.Resolve<NormeRex.CommandLine.Desktop.AnalysisArgumentsOperations>().Parse(new[] { "/import-raw:" + rawFile, "/calc", "/export-report:xml" });
                container.RegisterInstance(launch);
                var log = new Log();
                var fileStorage = new FileStorage(log);
                var sandbox = (ISandbox)Activator.CreateInstance(typeof(FileStorage).Assembly.GetType("NormeRex.Desktop.IO.Sandbox", true), fileStorage, log, Path.Combine(folder, "sandbox"));
                var packages = new NormeRex.Packages.AssayPackageManager(fileStorage, sandbox, log);
                var protocolFile = Path.Combine(folder, "Elisa.assay-protocol");
                packages.Pack(content, protocolFile);
                // What the launcher's services resolve; the program's security client, recent items, assay data, context
                // help and signatures operator name WPF types or take them, and cannot load here: the security client's
                // operations answer as with Enhanced Security off, nothing is signed or locked.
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

                // As PackageLauncher.InitializeLaunch opens the protocol and builds the data hub on it.
                var package = new NormeRex.Desktop.Analysis.Package.PackageContent(container, protocolFile);
                container.RegisterInstance(package);
                container.RegisterInstance<NormeRex.PlugIns.Packages.IAssayPackageContent>(package);
                container.RegisterInstance<NormeRex.Desktop.Analysis.Package.IAssayPackageOperations>(package);
                var hub = (AssayProtocolDataHub)Activator.CreateInstance(typeof(AssayProtocolDataHub), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { container }, null);

                // The command line's import: its file is found for the protocol's measurements. (SetoutsImportTask runs
                // the import on the notification screen, and the import manager's scenarios ask through the main window
                // and message boxes: their interfaces name WPF's Window.)
                var setout = ((ISetoutsCollection)Resolve(container, "ImportWizard.ImportTargetsTask")).Enumerate().Single();
                Assert.True(setout.IsValid, setout.ErrorMessage);
                var args = new object[] { setout, null };
                Assert.True((bool)Call(Resolve(container, "ImportWizard.CommandLineImporter"), "TryResolveSource", args));
                Assert.Equal(rawFile, ((ImportSource)args[1]).File.Path);

                // The calculation (CalculationRunner.Calculate) writes its audit entry, and the analysis routine reads
                // the security settings it gives the plug-in, through the security client: run here as the routine runs
                // it past its licence and permission checks (which this one-plate protocol of a plug-in other than the matrix
                // transform one passes whatever the licence holds), with Enhanced Security off. The protocol's plug-in, which
                // the routine loaded in its own domain when the hub was made, calculates on the hub's run details.
                hub.InitResultsPackage();
                var runDetails = hub.GetRunDetails();
                runDetails.Assay.UserData.AnalysisOptions.IsEnhancedSecurityEnabledSpecified = runDetails.Assay.UserData.AnalysisOptions.IsImportRequiredCertificateSpecified = true;
                var runDetailsPath = sandbox.GeneratePath(".assayRunDetails.xml", "TryPerformAnalysis");
                Assert.True(ModelSerializer.SerializeToFile(runDetails, runDetailsPath));
                var reportPath = sandbox.GeneratePath(".report.xml", "Report");
                using (var proxy = (IDisposable)Call(container.Resolve<AnalysisRoutineWrapper>(), "MakeAnalysisRoutineProxy"))
                {
                    var plugIn = proxy.GetType().GetProperty("Instance").GetValue(proxy);
                    var parameters = new Dictionary<string, string> { { "ContentFolder", hub.ContentFolder }, { "ElectronicSignaturesDisableReason", "EnhancedSecurityDisabled" } };
                    Call(plugIn, "ConfigureAssay", hub.ConfigXml, runDetailsPath, parameters);
                    Assert.True((bool)Call(plugIn, "BuildReport", reportPath));
                }
#pragma warning disable CS0618
                NormeRex.Data.Persistence.XmlMigrator.MigrateFile(reportPath);
#pragma warning restore CS0618
                // The runner stores the report as the results' first calculated version.
                Assert.True((bool)Call(Resolve(container, "ImportWizard.CalculationRunner"), "StoreReport", reportPath));

                // The report the launch asks to export: a chart of each well over the protocol's plate. (Its
                // conversion, the desktop's Reporting, takes the security client and the security configurator, which name WPF's
                // Window.)
                Assert.Equal(NormeRex.PlugIns.Reporting.ReportFormat.XML, launch.ReportFormat);
                var report = XDocument.Load(package.Results.Latest.ReportFilePath);
                var charts = report.Descendants().Where(e => e.Name.LocalName == "Chart").ToList();
                Assert.Equal(Enumerable.Range(1, 6).Select(i => "Position " + i), charts.Select(c => c.Attribute("Title").Value));
                Assert.Equal("0.1", charts[0].Descendants().Single(e => e.Name.LocalName == "Point").Attribute("Y").Value);
                package.Dispose();
            }
        }

        /// <summary>Calls a method of a class internal to the library (public or not), with its exception.</summary>
        private static object Call(object target, string method, params object[] args)
        {
            try
            {
                return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>Resolves a class internal to the library by its name.</summary>
        private static object Resolve(IDependencyContainer container, string typeName)
        {
            var type = typeof(ImporterBase).Assembly.GetType(typeName, true);
            return typeof(IDependencyContainer).GetMethod("Resolve", Type.EmptyTypes).MakeGenericMethod(type).Invoke(container, null);
        }

        /// <summary>
        /// A runner of the protocol's import as the program's standard runner is (StandardImportRunner, which builds
        /// with the data hub): the import, with no signature metadata.
        /// </summary>
        private class StandardRunner : ImporterBase
        {
            public StandardRunner(IDependencyContainer container) : base(container)
            {
            }

            public override AutomaticImportResult PerformImport(ImportSetout importSetout, ImportSource importSource)
            {
                return new AutomaticImportResult(importSource.File, importSetout.ImportTarget, DoImport(importSetout, importSource), null);
            }
        }

        private StandardRunner Runner(Func<ImportSource, ImportConfiguration, IImportResult> import)
        {
            var log = new Log();
            var container = new DependencyContainer();
            container.RegisterInstance<IImportManager>(Fake<IImportManager>(("Import", a => import((ImportSource)a[0], (ImportConfiguration)a[1]))));
            container.RegisterInstance<IImportConfigProvider>(Fake<IImportConfigProvider>(("get_ProtocolUnPackedFolder", _ => Path.Combine(folder, "protocol"))));
            container.RegisterInstance<INormeRexDesktopLocations>(Fake<INormeRexDesktopLocations>(("get_WocFolder", _ => folder)));
            container.RegisterInstance((ISandbox)Activator.CreateInstance(typeof(FileStorage).Assembly.GetType("NormeRex.Desktop.IO.Sandbox", true), new FileStorage(log), log, Path.Combine(folder, "sandbox")));
            container.RegisterInstance(new AnalysisLaunchParameters());
            return new StandardRunner(container);
        }

        private ImportSource Source(string name)
        {
            var path = Path.Combine(folder, name);
            File.WriteAllText(path, "A1,0.25\n");
            return new ImportSource(new DiskFileSystem(new Log()).GetFile(path));
        }

        private static IImportTarget Target()
        {
            return Fake<IImportTarget>(("get_ImportTargetName", _ => "Measurements"), ("get_DataType", _ => DataType.Measurements));
        }

        /// <summary>
        /// A stand-in for the import manager and the protocol's services: members answer their type's default unless given.
        /// </summary>
        private static T Fake<T>(params (string Method, Func<object[], object> Answer)[] answers)
        {
            return (T)new FakeProxy(typeof(T), answers.ToDictionary(a => a.Method, a => a.Answer)).GetTransparentProxy();
        }

        private class FakeProxy : RealProxy
        {
            private readonly Dictionary<string, Func<object[], object>> answers;

            public FakeProxy(Type type, Dictionary<string, Func<object[], object>> answers) : base(type)
            {
                this.answers = answers;
            }

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                var method = (MethodInfo)call.MethodBase;
                var args = call.Args.ToArray();
                var result = answers.TryGetValue(method.Name, out var answer)
                    ? answer(args)
                    : method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
                return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
            }
        }
    }
}
