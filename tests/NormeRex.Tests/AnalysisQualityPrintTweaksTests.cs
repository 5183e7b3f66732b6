namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using System.Threading;
    using NormeRex.Data;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.Analysis.Core;
    using NormeRex.Desktop.Analysis.Package;
    using NormeRex.Desktop.DataImport;
    using NormeRex.Desktop.IO;
    using NormeRex.Desktop.Logging;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.IO;
    using NormeRex.PlugIns.Licensing;
    using NormeRex.PlugIns.Signatures;
    using Xunit;
    using static NormeRex.Tests.AnswerFakes;

    /// <summary>
    /// Jobs of the Analysis program on the data hub made as the command-line test makes it
    /// (AnalysisCommandLineTests): the protocol's QC settings run after a calculation and their report goes into the
    /// results' report (CalculationRunner's quality control step, QualityControlReporter); the command line's /print
    /// after the calculation; the command line's protocol tweaks.
    /// </summary>
    public class AnalysisQualityPrintTweaksTests : IDisposable
    {
        internal readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public AnalysisQualityPrintTweaksTests()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void TheProtocolsQcSettingsRunAfterTheCalculationAndTheirReportComesFirstInTheResults()
        {
            using (var container = OpenProtocol(new string[0], Fake<ILicenseFeatures>(("HasFeature", a => a[0] is Features f && f == Features.QC)), out var package, out var hub))
            {
                Calculate(container, hub);
                StoreQcSettings(container);
                Assert.True(container.Resolve<IProtocolQCGateway>().IsIncludedToReport());

                // The calculation's quality control step, after the report is stored.
                Call(Resolve(container, "ImportWizard.CalculationRunner"), "ExecuteQualityControl");

                var report = ModelSerializer.DeserializeFile<Report>(package.Results.Latest.ReportFilePath);
                // The observation's tables (named after it) come before the plug-in's charts, one a well; its rule failed on the well.
                Assert.Equal(new[] { "First wellIncludedObservationsTable", "First wellRulesTable" }.Concat(Enumerable.Range(1, 6).Select(i => "Chart" + i)), report.Items.Cast<BaseReportElementWithId>().Select(i => i.Id));
                var rules = (GroupTable)report.Items[1];
                Assert.Equal(new[] { " Fail" }, rules.Row.Select(r => r.Col[0].Text[0]));
                package.Dispose();
            }
        }

        [Fact]
        public void WithoutTheQcLicenceTheReportLosesItsQcPlaceholderAndTheQcContentItNames()
        {
            // The licence stand-in refuses every feature.
            using (var container = OpenProtocol(new string[0], Fake<ILicenseFeatures>(), out var package, out var hub))
            {
                Calculate(container, hub);
                StoreQcSettings(container);
                // The report as a template gives it: the QC placeholder and, under ids holding the placeholder's, the QC
                // content an earlier run put there.
                var path = package.Results.Latest.ReportFilePath;
                var stored = ModelSerializer.DeserializeFile<Report>(path);
                stored.Items = new BaseReportElement[]
                {
                    new ReportText { Id = "QC1", Text = new[] { "{QCContentPlaceHolder}" } },
                    new ReportText { Id = "QC1ControlRulesTitle", Text = new[] { "Control rules" } },
                    new ReportText { Id = "Notes", Text = new[] { "Run by the night shift" } },
                }.Concat(stored.Items).ToArray();
                Assert.True(ModelSerializer.SerializeToFile(stored, path));

                Call(Resolve(container, "ImportWizard.CalculationRunner"), "ExecuteQualityControl");

                var report = ModelSerializer.DeserializeFile<Report>(path);
                Assert.Equal(new[] { "Notes" }, report.Items.OfType<ReportText>().Select(t => t.Id));
                Assert.IsType<ReportChart>(report.Items.Last());
                package.Dispose();
            }
        }

        [Fact]
        public void TheCommandLinesPrintAsksForThePrintUnlessTheProtocolPrintsOnCalculationItself()
        {
            var shown = new List<string>();
            using (var container = OpenProtocol(new[] { "/calc", "/print" }, Fake<ILicenseFeatures>(), out var package, out var hub, popups: shown))
            {
                Calculate(container, hub);
                Assert.True(container.Resolve<AnalysisLaunchParameters>().Print);

                // After the calculation, /print asks the hub to print the first results version (PackageLauncher's
                // HandlePreconfiguredPrint); the protocol does not print on calculation, so the print is asked for.
                Print(hub, isCommandLine: true);
                Assert.Equal(new[] { "Report printing initiated." }, shown);

                // With the protocol's auto print switched on (as the ribbon's switch saves it), the calculation has printed
                // (CalculationRunner.FinalizeCalculation) and /print asks for no second print.
                hub.ModifyAndSaveConfig(a => { a.autoPrintSpecified = true; a.autoPrint = true; });
                Assert.True(hub.Parameters.AutoPrint);
                Print(hub, isCommandLine: true);
                Assert.Single(shown);
                package.Dispose();
            }
        }

        [Fact]
        public void TheCommandLinesTweaksFileIsMergedIntoTheOpenedProtocol()
        {
            var tweaks = Path.Combine(folder, "tweaks.xml");
            File.WriteAllText(tweaks, ModelSerializer.SerializeToString(new ProtocolTweaks
            {
                Tweak = new[] { new Tweak { XPath = "/*[local-name()='assay']/@name", Type = TweakType.SetValue, TypeSpecified = true, Value = "Elisa (lot 7)" } },
            }));
            using (var container = OpenProtocol(new[] { "/import-tweaks:" + tweaks + ":saveprotocol" }, Fake<ILicenseFeatures>(), out var package, out _, examplePlate: false))
            {
                // As PackageLauncher.InitializeLaunch runs TweaksImporter.ImportProtocolTweaks on the opened protocol, past
                // its message on the notification screen (a WPF window, INotificationScreen.Window: the importer is made
                // here without it).
                var type = typeof(ImporterBase).Assembly.GetType("ImportWizard.TweaksImporter", true);
                var importer = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(type);
                void Set(string field, object value) => type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(importer, value);
                Set("fileSystem", container.Resolve<IFileSystem>());
                Set("protectedFileOperations", container.Resolve<IProtectedFileOperations>());
                Set("launchParams", container.Resolve<AnalysisLaunchParameters>());
                Set("log", container.Resolve<NormeRex.PlugIns.Logging.ILog>());
                Set("analysisTweaksApplier", Resolve(container, "ImportWizard.ProtocolTweaksService"));
                Assert.True(package.IsOpenedAsProtocol);
                var tweaksRead = Call(importer, "GetTweak", Call(importer, "GetDataFile"));

                Assert.True((bool)Call(importer, "ApplyTweakToProtocol", package.Protocol.AssayXmlFilePath, tweaksRead));

                // The unpacked protocol the hub is then built on holds the tweaked value, checked against the assay schema.
                Assert.Equal("Elisa (lot 7)", ModelSerializer.DeserializeFile<assay>(package.Protocol.AssayXmlFilePath).name);
                package.Dispose();
            }
        }

        /// <summary>
        /// The QC wizard's result as the QC actions store it (QualityControlActionViewModelBase.HandleResult): the hub's
        /// gateway for a protocol of a plug-in other than the matrix transform one keeps "add to report" in the settings
        /// it stores in the protocol (its audit entry goes through the security client): a rule on the first well.
        /// </summary>
        internal void StoreQcSettings(IDependencyContainer container)
        {
            container.Resolve<IQCGateway>().Set(new QualityControl
            {
                Files = new QualityControlFiles { Folder = folder, Search = "*.assay-results" },
                Observations = new[]
                {
                    new ObservationSettings
                    {
                        Name = "First well",
                        Expression = "//Point/@Y",
                        IsExpressionXPath = true,
                        Output = ObservationOutput.Table,
                        Rules = new[] { new ObservationSettingsRule { Expression = "x<0.05", Description = "Below 0.05" } },
                    },
                },
                AddQCContentToReport = true,
            });
        }

        /// <summary>
        /// The hub's print of the first results version after a calculation (the calculation runner's, or the command
        /// line's /print); the print itself (DocumentPrintHelper, its print job on WPF's document paginator) does
        /// not load under Mono.
        /// </summary>
        internal static void Print(AssayProtocolDataHub hub, bool isCommandLine)
        {
            // The print helper's print is an async void method: it is started on a context that drops what it is
            // handed (the test runner's would wait for its end, never told as it does not start; with none, its
            // failure to load WPF would be thrown on a pool thread and end the test process); its print job, a WPF type,
            // cannot be loaded by Mono.
            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new DroppingContext());
            try
            {
                hub.PerformAutomaticPrintOnCalculation(true, isCommandLine, true);
            }
            catch (TypeLoadException wpf) when (wpf.Message.Contains("PresentationCore") || wpf.Message.Contains("DocumentPrintHelper/PrintJob"))
            {
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }

        private class DroppingContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback callback, object state)
            {
            }
        }

        /// <summary>
        /// The protocol of the command-line test (one of AssayPlugIns' analysis plug-ins, KineticCharts, on a 3x2 layout),
        /// opened as PackageLauncher.InitializeLaunch opens it on the launch parsed from the arguments given, and the
        /// data hub built on it.
        /// </summary>
        internal IDependencyContainer OpenProtocol(string[] args, ILicenseFeatures licence, out PackageContent package, out AssayProtocolDataHub hub, List<string> popups = null, bool examplePlate = true, assayPlugIn plugIn = null)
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
                PlugIn = plugIn,
            });
            // The protocol's example plate, which the package names on its layout: an attribute the assay schema does not
            // declare, so the tweaks' check refuses a protocol having it; without it the hub is not built (the
            // configuration wants the example plate).
            File.WriteAllText(Path.Combine(content, "Elisa.assay.xml"), examplePlate ? assayXml.Replace("<UserLayout>", "<UserLayout RawData=\"rawData/default.txt\">") : assayXml);
            Directory.CreateDirectory(Path.Combine(content, "rawData"));
            File.WriteAllText(Path.Combine(content, "rawData", "default.txt"), "Plate 1\nAbsorbance\n0.1 0.2 0.3\n0.4 0.5 0.6\n");
            Assert.True(ModelSerializer.SerializeToFile(new FilePath { Folder = "[[[MyResultsFolder]]]", FileName = "[[[ProtocolName]]] results" }, Path.Combine(content, "ResultsNaming.filepath.xml")));

            var container = new NormeRexAnalysisContainer();
            // As the program's App registers the parsed launch.
            container.RegisterInstance(container.Resolve<NormeRex.CommandLine.Desktop.AnalysisArgumentsOperations>().Parse(args));
            var log = new Log();
            var fileStorage = new FileStorage(log);
            var sandbox = (ISandbox)Activator.CreateInstance(typeof(FileStorage).Assembly.GetType("NormeRex.Desktop.IO.Sandbox", true), fileStorage, log, Path.Combine(folder, "sandbox"));
            var packages = new NormeRex.Packages.AssayPackageManager(fileStorage, sandbox, log);
            var protocolFile = Path.Combine(folder, "Elisa.assay-protocol");
            packages.Pack(content, protocolFile);
            // The launcher's services; those naming WPF types (the security client, the context help, the licence
            // operator) resolve to nothing or are given, the security operations answer as with Enhanced Security off.
            container.RegisterInstance<NormeRex.PlugIns.Logging.ILog>(log);
            container.RegisterInstance<IFileStorage>(fileStorage);
            container.RegisterInstance(sandbox);
            container.RegisterInstance<NormeRex.PlugIns.Packages.IAssayPackageManager>(packages);
            container.RegisterInstance((IProtectedFileOperations)Activator.CreateInstance(typeof(IProtectedFileOperations).Assembly.GetType("NormeRex.PlugIns.IO.TransparentFileOperations", true), true));
            container.RegisterInstance<IFileSystem>(new DiskFileSystem(log));
            container.RegisterInstance(Fake<IRecentItems>());
            container.RegisterInstance(Fake<IAssayData>(("get_ResultsFolderPath", _ => folder), ("get_ProtocolsFolderPath", _ => folder)));
            container.RegisterInstance(Fake<NormeRex.PlugIns.Notifications.INotificationService>(("Show", a => { popups?.Add((string)a[0]); return null; })));
            container.RegisterInstance(Fake<NormeRex.PlugIns.Saam.ISaamProvider>());
            container.RegisterFactory<NormeRex.Desktop.Security.ISecurityManagerClient>(_ => null);
            container.RegisterInstance(Fake<NormeRex.Desktop.Security.IAuthorizedOperations>(("CanPerformOperation", _ => true)));
            // The print's signature is asked for and not given.
            container.RegisterInstance(Fake<IElectronicSignatures>(("ResolveResultsAuthorshipPermission", _ => Fake<ISignatureReport>())));
            container.RegisterFactory<NormeRex.PlugIns.Desktop.IContextHelp>(_ => null);
            container.RegisterFactory<NormeRex.Macro.Desktop.SecurityMacroSource>(_ => null);
            container.RegisterInstance(licence);

            package = new PackageContent(container, protocolFile);
            container.RegisterInstance(package);
            container.RegisterInstance<NormeRex.PlugIns.Packages.IAssayPackageContent>(package);
            container.RegisterInstance<IAssayPackageOperations>(package);
            hub = !examplePlate ? null : (AssayProtocolDataHub)Activator.CreateInstance(typeof(AssayProtocolDataHub), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { container }, null);
            // The scripts' folder, as the launcher registers it once the hub is made (the QC report's placeholders
            // run the calculation-started script).
            container.RegisterSingleton<NormeRex.PlugIns.Interfaces.IScriptFolderData, NormeRex.Desktop.Analysis.Core.Scripting.AnalysisScriptFolderData>();
            return container;
        }

        /// <summary>
        /// The calculation as the command-line test runs it (the routine's steps past its licence and permission checks,
        /// with Enhanced Security off) and the report stored as the results' first calculated version.
        /// </summary>
        internal static void Calculate(IDependencyContainer container, AssayProtocolDataHub hub)
        {
            var sandbox = container.Resolve<ISandbox>();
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
            Assert.True((bool)Call(Resolve(container, "ImportWizard.CalculationRunner"), "StoreReport", reportPath));
        }

        /// <summary>Calls a method of a class internal to the library (public or not), with its exception.</summary>
        internal static object Call(object target, string method, params object[] args)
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
        internal static object Resolve(IDependencyContainer container, string typeName)
        {
            var type = typeof(ImporterBase).Assembly.GetType(typeName, true);
            return typeof(IDependencyContainer).GetMethod("Resolve", Type.EmptyTypes).MakeGenericMethod(type).Invoke(container, null);
        }
    }
}
