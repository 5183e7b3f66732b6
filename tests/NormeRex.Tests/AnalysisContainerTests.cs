namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using log4net;
    using log4net.Appender;
    using NormeRex.CommandLine.Desktop;
    using NormeRex.Data;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.Analysis.Core;
    using NormeRex.Desktop.Analysis.Package;
    using NormeRex.Desktop.IO;
    using NormeRex.Desktop.DataImport;
    using NormeRex.Desktop.Logging;
    using NormeRex.Desktop.Performance;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.DataImport;
    using NormeRex.PlugIns.Interfaces;
    using NormeRex.PlugIns.IO;
    using NormeRex.PlugIns.Packages;
    using NormeRex.PlugIns.Security;
    using Xunit;
    using ReportFormat = NormeRex.PlugIns.Reporting.ReportFormat;

    /// <summary>
    /// The Analysis program's container (NormeRexAnalysisContainer on NormeRexDesktopContainer) with the
    /// services it registers that Mono can load, and the command line's import from it, as the program's App registers
    /// the parsed launch. The protocol's import configuration is given as the data hub gives it.
    /// </summary>
    [Collection("log4net")]
    public class AnalysisContainerTests : IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public AnalysisContainerTests()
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

        [Fact]
        public void TheAnalysisContainerRegistersTheProgramsConfigurationAndItsServices()
        {
            using (var container = new NormeRexAnalysisContainer())
            {
                var configuration = container.Resolve<ApplicationConfiguration>();
                Assert.Equal("NormeRex Desktop Analysis", configuration.Name);
                Assert.True(configuration.IsAnonymousAllowed);
                Assert.Equal("NullPerformanceMetricCollector", container.Resolve<IPerformanceMetricCollector>().GetType().Name);
                Assert.NotNull(Resolve(container, "ImportWizard.PerformanceReporter"));
                Assert.Same(container.Resolve<PopupNotificationState>(), container.Resolve<PopupNotificationState>());
            }
        }

        [Fact]
        public void TheCommandLinesRawDataFileIsFoundForTheProtocolsMeasurementsThroughTheContainer()
        {
            var rawFile = Path.Combine(folder, "plate1.csv");
            File.WriteAllText(rawFile, "A1,0.25\nA2,0.5\n");
            using (var container = new NormeRexAnalysisContainer())
            {
                // As the App does with the arguments it is started with.
                var launch = container.Resolve<AnalysisArgumentsOperations>().Parse(new[] { "/import-raw:" + rawFile, "/calc", "/export-report:pdf" });
                container.RegisterInstance(launch);
                var measurements = Target("Absorbance", DataType.Measurements, ImportTargetKnownType.Measurements);
                container.RegisterInstance(Protocol(measurements));

                var setout = ((ISetoutsCollection)Resolve(container, "ImportWizard.ImportTargetsTask")).Enumerate().Single();
                var resolver = Resolve(container, "ImportWizard.CommandLineImporter");
                var args = new object[] { setout, null };

                Assert.Same(measurements, setout.ImportTarget);
                Assert.True((bool)resolver.GetType().GetMethod("TryResolveSource").Invoke(resolver, args));
                Assert.Equal(rawFile, ((ImportSource)args[1]).File.Path);
                // What the launch asks for after the import: the calculation and the report (their runners wait on the hub).
                Assert.True(launch.Calculate);
                Assert.Equal(ReportFormat.PDF, launch.ReportFormat);
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TheProtocolsOwnImportsLeaveOutTheSampleIdsTheCommandLineImports(bool givenOnTheCommandLine)
        {
            using (var container = new NormeRexAnalysisContainer())
            {
                var arguments = givenOnTheCommandLine ? new[] { "/import-sampleids:" + Path.Combine(folder, "ids.csv") } : new string[0];
                container.RegisterInstance(new AnalysisArgumentsOperations().Parse(arguments));
                container.RegisterInstance(Protocol(
                    Target("Absorbance", DataType.Measurements, ImportTargetKnownType.Measurements),
                    Target("Sample IDs", DataType.ListText, ImportTargetKnownType.SampleIDs),
                    Target("Dilution", DataType.SingleNumeric, ImportTargetKnownType.Entry)));

                var planned = ((ISetoutsCollection)Resolve(container, "ImportWizard.ImportTargetPlanner")).Enumerate().Select(s => s.ImportTarget.ImportTargetName);

                Assert.Equal(givenOnTheCommandLine ? new[] { "Absorbance", "Dilution" } : new[] { "Absorbance", "Sample IDs", "Dilution" }, planned);
            }
        }

        [Fact]
        public void PathsMacrosAreTheUsersDataFolders()
        {
            using (var container = new NormeRexAnalysisContainer())
            {
                // The program's assay data names WPF's Window and cannot load here: its folders are given.
                container.RegisterInstance(Fake<IAssayData>(("get_ResultsFolderPath", _ => @"D:\Data\Results"), ("get_ProtocolsFolderPath", _ => @"D:\Data\Protocols")));

                var macros = container.Resolve<IMacroReplacement>();

                Assert.Equal(@"D:\Data\Results\run1.csv", macros.ReplaceForFilePath(@"%MyResults%\run1.csv"));
                Assert.Equal(@"D:\Data\Protocols", macros.ReplaceForFolderPath("%MyProtocols%"));
            }
        }

        [Fact]
        public void TheOpenedProtocolsQualityControlSettingsAreReadAndTheirRemovalIsSentToWhoWatchesThem()
        {
            var content = Directory.CreateDirectory(Path.Combine(folder, "content")).FullName;
            File.WriteAllText(Path.Combine(content, "Elisa.assay.xml"), ModelSerializer.SerializeToString(new assay
            {
                name = "Elisa",
                version = "10.0",
                Layouts = new assayLayouts { Width = 3, Height = 2, Items = new object[] { new SimpleLayout { Value = "1,1,1,2,5,1" } } },
                Measurements = new[] { new Matrix { Id = "Raw1", Name = "Absorbance", Type = MatrixType.Endpoint } },
            }));
            File.WriteAllText(Path.Combine(content, "settings.qc.xml"), ModelSerializer.SerializeToString(new QualityControl { AddQCContentToReport = true }));
            using (var container = new NormeRexAnalysisContainer())
            {
                var log = new Log();
                var fileStorage = new FileStorage(log);
                var sandbox = (ISandbox)Activator.CreateInstance(typeof(FileStorage).Assembly.GetType("NormeRex.Desktop.IO.Sandbox", true), fileStorage, log, Path.Combine(folder, "sandbox"));
                var packages = new NormeRex.Packages.AssayPackageManager(fileStorage, sandbox, log);
                var protocolFile = Path.Combine(folder, "Elisa.assay-protocol");
                packages.Pack(content, protocolFile);
                // What the package content resolves; the program's security client, recent items and assay data name WPF
                // types and cannot load here.
                container.RegisterInstance<NormeRex.PlugIns.Logging.ILog>(log);
                container.RegisterInstance<IFileStorage>(fileStorage);
                container.RegisterInstance(sandbox);
                container.RegisterInstance<IAssayPackageManager>(packages);
                container.RegisterInstance((IProtectedFileOperations)Activator.CreateInstance(typeof(IProtectedFileOperations).Assembly.GetType("NormeRex.PlugIns.IO.TransparentFileOperations", true), true));
                container.RegisterInstance<IFileSystem>(new DiskFileSystem(log));
                container.RegisterInstance(Fake<IRecentItems>());
                container.RegisterInstance(Fake<IAssayData>());
                container.RegisterFactory<NormeRex.Desktop.Security.ISecurityManagerClient>(_ => null);
                // As the program's launcher registers the package it opens.
                var package = new PackageContent(container, protocolFile);
                container.RegisterInstance<IAssayPackageContent>(package);
                container.RegisterInstance<NormeRex.Desktop.Analysis.Package.IAssayPackageOperations>(package);
                var watcher = new Watcher();

                var gateway = container.Resolve<IQCGateway>();
                gateway.Subscribe(watcher);

                Assert.True(container.Resolve<IReadOnlyQCGateway>().Get().AddQCContentToReport);
                // New settings pass the QC schemas (NormeRex.Data's XSD, embedded) and are stored and sent to who watches them.
                gateway.Set(new QualityControl { Observations = new[] { new ObservationSettings { Name = "Blank", Expression = "mean(Blank)", SDLimits = 2, SDLimitsSpecified = true, ChartCustomization = new ChartCustomization() } } });
                Assert.False(gateway.Get().AddQCContentToReport);
                Assert.Equal("Blank", gateway.Get().Observations.Single().Name);
                Assert.Equal(1, watcher.Changes);
                Assert.Equal("Blank", watcher.Last.Observations.Single().Name);
                gateway.Remove();
                Assert.False(gateway.Exists());
                Assert.Equal(2, watcher.Changes);
                Assert.Null(watcher.Last);
                package.Dispose();
            }
        }

        private class Watcher : NormeRex.PlugIns.IObserver<QualityControl>
        {
            public QualityControl Last { get; private set; }

            public int Changes { get; private set; }

            public void OnChanged(QualityControl value)
            {
                Last = value;
                Changes++;
            }
        }

        /// <summary>Resolves a class internal to the library by its name.</summary>
        private static object Resolve(IDependencyContainer container, string typeName)
        {
            var type = typeof(ImportSetout).Assembly.GetType(typeName, true);
            return typeof(IDependencyContainer).GetMethod("Resolve", Type.EmptyTypes).MakeGenericMethod(type).Invoke(container, null);
        }

        private static IImportTarget Target(string name, DataType dataType, ImportTargetKnownType knownType) =>
            Fake<IImportTarget>(("get_ImportTargetName", _ => name), ("get_DataType", _ => dataType), ("get_KnownType", _ => knownType));

        /// <summary>The protocol's import targets and configurations, as the data hub gives them.</summary>
        private static IImportConfigProvider Protocol(params IImportTarget[] targets) =>
            Fake<IImportConfigProvider>(
                ("GetAllImportTargets", _ => targets),
                ("IsMeasurementsImportAllowed", _ => true),
                ("GetImportConfigByTargetName", _ => new Import { Data = new ImportData() }));

        /// <summary>Members answer their type's default unless given.</summary>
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
