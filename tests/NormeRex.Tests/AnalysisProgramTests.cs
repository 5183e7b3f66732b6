namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using NormeRex.CommandLine.Desktop;
    using NormeRex.Data;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.DataImport;
    using NormeRex.Desktop.IO;
    using NormeRex.Desktop.Logging;
    using NormeRex.Desktop.Analysis.LaunchRoutine;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.DataImport;
    using NormeRex.PlugIns.Packages;
    using ReportFormat = NormeRex.PlugIns.Reporting.ReportFormat;
    using Xunit;

    /// <summary>
    /// The Analysis program beneath its screens: the launch routine's automation commands on the parsed command line,
    /// and the command line's import of the files it names.
    /// </summary>
    public class AnalysisProgramTests
    {
        [Fact]
        public void StoredAutoCommandsAreAddedToALaunchThatOnlyImportsRawData()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                var rawFile = Path.Combine(folder, "plate1.csv");
                File.WriteAllText(rawFile, "A1,0.25\nA2,0.5\n");
                var operations = new AnalysisArgumentsOperations();
                var launch = operations.Parse(new[] { "/import-raw:" + rawFile });

                // The protocol opened stores "/calc /export-report:xlsx" as its automation commands.
                var applier = new AutoCommandsApplier(Container(operations, openedAsProtocol: true, stored: new[] { "/calc", "/export-report:xlsx" }));
                applier.Apply(launch);

                Assert.Equal(rawFile, launch.RawDataFilePath);
                Assert.True(launch.Calculate);
                Assert.Equal(ReportFormat.XLSX, launch.ReportFormat);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ACommandLineFileWithOneArgumentALineIsParsed()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(file, "/calc\r\n/print\r\n");
            try
            {
                var launch = new AnalysisArgumentsOperations().Parse(new[] { "@" + file });

                Assert.True(launch.Calculate);
                Assert.True(launch.Print);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Theory]
        [InlineData(true, "/calc")]
        [InlineData(false, null)]
        public void StoredAutoCommandsAreNotAddedToAnExplicitLaunchOrToResults(bool openedAsProtocol, string extraArgument)
        {
            var operations = new AnalysisArgumentsOperations();
            var args = new[] { "/import-raw:plate1.csv", extraArgument }.Where(a => a != null).ToArray();
            var launch = operations.Parse(args);

            new AutoCommandsApplier(Container(operations, openedAsProtocol, new[] { "/print", "/export-report:pdf" })).Apply(launch);

            Assert.False(launch.Print);
            Assert.Equal(ReportFormat.None, launch.ReportFormat);
        }

        [Fact]
        public void CommandLineImportFindsTheProtocolsTargetForEachFileGivenAndResolvesItsFile()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                var rawFile = Path.Combine(folder, "plate1.csv");
                File.WriteAllText(rawFile, "A1,0.25\nA2,0.5\n");
                var launch = new AnalysisArgumentsOperations().Parse(new[] { "/import-raw:" + rawFile, "/import-sampleids:" + Path.Combine(folder, "ids.csv"), "/calc" });

                // The protocol made for it has a measurements section with its import configuration, and no Sample IDs.
                var measurements = Fake<IImportTarget>(("get_ImportTargetName", _ => "Measurements"), ("get_DataType", _ => DataType.Measurements), ("get_KnownType", _ => ImportTargetKnownType.Measurements));
                var importConfig = new Import { ScriptFilePath = "import.cs" };
                var protocol = Fake<IImportConfigProvider>(
                    ("GetAllImportTargets", _ => new[] { measurements }),
                    ("IsMeasurementsImportAllowed", _ => true),
                    ("GetImportConfigByTargetName", a => (string)a[0] == "Measurements" ? importConfig : null));
                var log = new Log();

                var setouts = ((ISetoutsCollection)Create("ImportWizard.ImportTargetsTask", launch, protocol, log)).Enumerate().ToList();

                Assert.Equal(2, setouts.Count);
                Assert.True(setouts[0].IsValid);
                Assert.Same(measurements, setouts[0].ImportTarget);
                Assert.Same(importConfig, setouts[0].ImportConfig);
                Assert.True(setouts[0].TryAllOnError);
                Assert.False(setouts[1].IsValid);
                Assert.Equal("Unable to import Sample IDs data, the protocol does not support this data type.", setouts[1].ErrorMessage);

                var resolver = Create("ImportWizard.CommandLineImporter", launch, new DiskFileSystem(log), log);
                var args = new object[] { setouts[0], null };
                Assert.True((bool)resolver.GetType().GetMethod("TryResolveSource").Invoke(resolver, args));
                Assert.Equal(rawFile, ((ImportSource)args[1]).File.Path);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void CommandLineMeasurementsImportIsNotAttemptedWhenTheLicenceForbidsEditing()
        {
            var launch = new AnalysisArgumentsOperations().Parse(new[] { "/import-raw:plate1.csv" });
            var measurements = Fake<IImportTarget>(("get_DataType", _ => DataType.Measurements));
            var protocol = Fake<IImportConfigProvider>(("GetAllImportTargets", _ => new[] { measurements }), ("IsMeasurementsImportAllowed", _ => false));

            var setouts = ((ISetoutsCollection)Create("ImportWizard.ImportTargetsTask", launch, protocol, new Log())).Enumerate();

            Assert.Empty(setouts);
        }

        [Theory]
        [InlineData("B", true)]
        [InlineData("C", false)]
        public void CommandLineFieldDataGoesToTheFieldMatrixOfTheIndexGivenInLetters(string index, bool found)
        {
            var launch = new AnalysisArgumentsOperations().Parse(new[] { "/import-field:" + index + ":fields.csv" });
            // The protocol has field matrices 1 and 2 ("B" is the second).
            var fields = new[] { "Field Data 1", "Field Data 2" }.Select(name => Fake<IImportTarget>(("get_ImportTargetName", _ => name), ("get_KnownType", _ => ImportTargetKnownType.FieldData))).ToArray();
            var protocol = Fake<IImportConfigProvider>(("GetAllImportTargets", _ => fields));

            var setout = ((ISetoutsCollection)Create("ImportWizard.ImportTargetsTask", launch, protocol, new Log())).Enumerate().Single();

            Assert.Equal(found, setout.IsValid);
            if (found)
            {
                Assert.Same(fields[1], setout.ImportTarget);
                Assert.False(setout.TryAllOnError);
            }
            else
            {
                Assert.Equal("Unable to import Field data, there is no field matrix with index C", setout.ErrorMessage);
            }
        }

        [Fact]
        public void AnOlderProtocolIsMigratedWhenOpenedAndItsPackageFileIsLeftAsItWas()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                // A 9.5 protocol whose measurements are not named yet.
                var content = Directory.CreateDirectory(Path.Combine(folder, "content")).FullName;
                File.WriteAllText(Path.Combine(content, "Elisa.assay.xml"),
                    "<assay version=\"9.5\"><Measurements><Matrix Type=\"Endpoint\" /><Matrix Type=\"Field\" /><Matrix Id=\"OD\" Type=\"Endpoint\" /></Measurements></assay>");
                var log = new Log();
                var fileStorage = new FileStorage(log);
                var sandbox = (NormeRex.PlugIns.IO.ISandbox)Activator.CreateInstance(typeof(FileStorage).Assembly.GetType("NormeRex.Desktop.IO.Sandbox", true), fileStorage, log, Path.Combine(folder, "sandbox"));
                var packages = new NormeRex.Packages.AssayPackageManager(fileStorage, sandbox, log);
                var protocolFile = Path.Combine(folder, "Elisa.assay-protocol");
                packages.Pack(content, protocolFile);
                var packed = File.ReadAllBytes(protocolFile);

                var container = new DependencyContainer();
                container.RegisterInstance<NormeRex.PlugIns.Logging.ILog>(log);
                container.RegisterInstance<NormeRex.PlugIns.IO.IFileStorage>(fileStorage);
                container.RegisterInstance(sandbox);
                container.RegisterInstance<IAssayPackageManager>(packages);
                container.RegisterInstance((NormeRex.PlugIns.IO.IProtectedFileOperations)Activator.CreateInstance(typeof(NormeRex.PlugIns.IO.IProtectedFileOperations).Assembly.GetType("NormeRex.PlugIns.IO.TransparentFileOperations", true), true));
                container.RegisterInstance<NormeRex.PlugIns.IO.IFileSystem>(new DiskFileSystem(log));
                container.RegisterInstance(Fake<NormeRex.PlugIns.Configuration.IRecentItems>());
                container.RegisterInstance(Fake<NormeRex.PlugIns.Configuration.IAssayData>());
                container.RegisterFactory<NormeRex.Desktop.Security.ISecurityManagerClient>(_ => null);

                using (var opened = new NormeRex.Desktop.Analysis.Package.PackageContent(container, protocolFile))
                {
                    Assert.True(opened.IsOpenedAsProtocol);
                    var assay = NormeRex.Data.ModelSerializer.DeserializeFile<assay>(opened.Protocol.AssayXmlFilePath);
                    Assert.Equal(new[] { "Raw1", "OD", "Field1" }, assay.Measurements.Select(m => m.Id).ToArray());
                }

                Assert.Equal(packed, File.ReadAllBytes(protocolFile));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>An internal class of the Analysis program's command line path, made by its public constructor.</summary>
        private static object Create(string typeName, params object[] args)
        {
            return Activator.CreateInstance(typeof(ImportSetout).Assembly.GetType(typeName, true), args);
        }

        private static IDependencyContainer Container(AnalysisArgumentsOperations operations, bool openedAsProtocol, string[] stored)
        {
            var container = new DependencyContainer();
            container.RegisterInstance(operations);
            container.RegisterInstance(Fake<IAutoCommandsGateway>(("GetRaw", _ => stored)));
            container.RegisterInstance(Fake<IAssayPackageContent>(("get_IsOpenedAsProtocol", _ => openedAsProtocol)));
            return container;
        }

        /// <summary>
        /// A stand-in for the package and its stored commands: members answer their
        /// type's default unless given.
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
