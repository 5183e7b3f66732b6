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
    using NormeRex.Desktop.Controls.LogsPanel;
    using NormeRex.Desktop.Controls.TabControl;
    using NormeRex.Desktop.IO;
    using NormeRex.Desktop.Logging;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.CalculationLogging;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.IO;
    using Xunit;
    using static NormeRex.Tests.AnswerFakes;

    /// <summary>
    /// Calculation logs of the Analysis program on the data hub made as the command-line test
    /// makes it (AnalysisJobs2Tests): the logs panel of the main window's "Logs" toggle (AnalysisLogsPanelViewModel, as
    /// AnalysisViewModel resolves it) on the program's calculation log service (in NormeRexDesktopContainer) and the hub as the
    /// package's content (IAssayContent), and the plug-ins the toggle is offered for. The hub's flag events are not run here:
    /// it raises them on the UI thread through WPF's Dispatcher.Invoke(Action), which Mono's WindowsBase has not (README).
    /// </summary>
    public class AnalysisLogsAndFlagsTests : IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void TheLogsPanelShowsTheLiveLogWhileACalculationRunsAndTheStoredLogOfTheVersionItMade()
        {
            using (var container = OpenProtocol(out var package, out var hub))
            {
                // As AnalysisViewModel makes it, after the hub: an opened protocol has no results version to show.
                var panel = container.Resolve<AnalysisLogsPanelViewModel>();
                Assert.Null(panel.CurrentViewModel);

                // A calculation starts its log on the program's log service, as the matrix transform plug-in does on the
                // child container the plug-in proxy gives it (AnalysisDependencies, AnalysisAdapter), and the panel
                // follows it live; the log is complete when the calculation lets it go.
                var logger = container.CreateChildContainer().ResolveOrCreate<ICalculationLogService>(c => null).Start();
                var live = panel.CurrentViewModel;
                Assert.Equal("XmlCalculationLogsTabControl", live.GetType().Name);
                logger.Write("Standards fitted", CalculationLogLevel.Summary);
                logger.Write("Well A1 out of range", CalculationLogLevel.Error);
                var logs = logger.Export();
                logger.Dispose();
                Assert.Equal(new[] { "Standards fitted", "Well A1 out of range" }, Texts(live));

                // The plug-in saves its log beside its report (CalculationLogSaver), the runner stores both as the
                // first calculated version and, as its FinalizeCalculation does, the hub shows that version.
                hub.InitResultsPackage();
                var report = Path.Combine(folder, "Elisa.report.xml");
                Assert.True(ModelSerializer.SerializeToFile(new Report(), report));
                Assert.True(ModelSerializer.SerializeToFile(logs, Path.Combine(folder, "Elisa.calculationLog.xml")));
                Assert.True((bool)Call(Resolve(container, "ImportWizard.CalculationRunner"), "StoreReport", report));
                try
                {
                    hub.SetCalculatedState(true);
                }
                catch (MissingMethodException missing) when (missing.Message.Contains("Dispatcher.Invoke"))
                {
                    // The version is shown; its last steps tell the flags' listeners on the UI thread (the hub's
                    // RunOnUIThread calls WPF's Dispatcher.Invoke(Action), which Mono's WindowsBase has not) and write the
                    // audit entry through the security client (README).
                }
                Call(hub, "RaiseResultsVersionChanged");

                var stored = panel.CurrentViewModel;
                Assert.Equal("XmlLogsTabControl", stored.GetType().Name);
                Assert.Equal(new[] { "Standards fitted", "Well A1 out of range" }, Texts(stored));
                Assert.Equal(new[] { "Well A1 out of range" }, ((ITabViewModel<CalculationLogs>)stored.Tabs.Last()).Content.Logs.Select(l => l.Text));
                package.Dispose();
            }
        }

        [Fact]
        public void TheLogsAreOfferedForAPlugInThatKeepsCalculationLogsOnly()
        {
            // As the hub's analysis routine asks the protocol's plug-in when the hub is made (AnalysisViewModel and
            // MainWindow2 show the Logs toggle by it): the matrix transform plug-in logs its calculations, AssayPlugIns'
            // plug-ins give advice to the program's log instead.
            using (var container = OpenProtocol(out var package, out var hub, typeof(NormeRex.AnalysisPlugins.MatrixTransform.MatrixTransform)))
            {
                Assert.True(hub.Analysis.IsLogSupported);
                package.Dispose();
            }
            using (var container = OpenProtocol(out var package, out var hub))
            {
                Assert.False(hub.Analysis.IsLogSupported);
                package.Dispose();
            }
        }

        /// <summary>The texts of the first tab (the calculation log at its Summary level).</summary>
        private static string[] Texts(ITabControlViewModel logs)
        {
            return ((ITabViewModel<CalculationLogs>)logs.Tabs.First()).Content.Logs.Select(l => l.Text).ToArray();
        }

        /// <summary>
        /// The protocol of the command-line test (one of AssayPlugIns' analysis plug-ins, KineticCharts, unless another plug-in is
        /// given, on a 3x2 layout), opened as PackageLauncher.InitializeLaunch opens it and the data hub built on it (as
        /// AnalysisJobs2Tests makes them).
        /// </summary>
        private IDependencyContainer OpenProtocol(out PackageContent package, out AssayProtocolDataHub hub, Type plugIn = null)
        {
            plugIn = plugIn ?? typeof(AssayPlugIns.Analysis.AnalysisPlugInBase).Assembly.GetType("AssayPlugIns.KineticCharts", true);
            var root = Directory.CreateDirectory(Path.Combine(folder, plugIn.Name)).FullName;
            var content = Directory.CreateDirectory(Path.Combine(root, "content")).FullName;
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
                pluginAssembly = plugIn.Namespace == "AssayPlugIns" ? "AssayPlugIns" : "MatrixTransform",
                pluginClass = plugIn.FullName,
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
            var sandbox = (ISandbox)Activator.CreateInstance(typeof(FileStorage).Assembly.GetType("NormeRex.Desktop.IO.Sandbox", true), fileStorage, log, Path.Combine(root, "sandbox"));
            var packages = new NormeRex.Packages.AssayPackageManager(fileStorage, sandbox, log);
            var protocolFile = Path.Combine(root, "Elisa.assay-protocol");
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
            container.RegisterFactory<NormeRex.Macro.Desktop.SecurityMacroSource>(_ => null);

            package = new PackageContent(container, protocolFile);
            container.RegisterInstance(package);
            container.RegisterInstance<NormeRex.PlugIns.Packages.IAssayPackageContent>(package);
            container.RegisterInstance<IAssayPackageOperations>(package);
            hub = (AssayProtocolDataHub)Activator.CreateInstance(typeof(AssayProtocolDataHub), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { container }, null);
            return container;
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
            var type = typeof(AssayProtocolDataHub).Assembly.GetType(typeName, true);
            return typeof(IDependencyContainer).GetMethod("Resolve", Type.EmptyTypes).MakeGenericMethod(type).Invoke(container, null);
        }
    }
}
