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
    using NormeRex.Desktop.Analysis.Models;
    using NormeRex.Desktop.DataImport;
    using NormeRex.Desktop.IO;
    using NormeRex.Desktop.Logging;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.DataImport;
    using NormeRex.PlugIns.Packages;
    using Xunit;

    /// <summary>
    /// The Analysis program's protocol loader: a protocol package opened by the package content, read into its
    /// sections by the section factory, and the import targets the sections offer, as the command line's import finds them.
    /// </summary>
    public class AssayConfigLoaderTests
    {
        [Fact]
        public void AProtocolIsLoadedIntoItsSectionsAndTheCommandLineFindsItsImportTargets()
        {
            // A 3 x 2 plate of one endpoint and one numeric field matrix, with a measurements section, a dilution entry, a
            // standards table, a layout of volumes and an overview; its sample IDs table is made by the loader.
            var assay = Assay();
            assay.sections = new[]
            {
                new assaySection { id = assaySectionID.PluginMeasurement, customName = "Absorbance" },
                new assaySection { id = assaySectionID.Transform, customName = "Dilution", ParamEntry = new[] { new assaySectionParamEntry { id = "D", NameTitle = "dilution", Data = 2, DataSpecified = true } } },
                new assaySection { id = assaySectionID.Transform, customName = "Standards", ParamTable = new assaySectionParamTable { id = "S", Names = "S1,S2", Data = "1,2" } },
                new assaySection { id = assaySectionID.Transform, customName = "Volumes", ParamLayout = new assaySectionParamLayout { id = "V", DefaultValues = "10,20" } },
                new assaySection { id = assaySectionID.Overview },
            };

            WithProtocol(assay, (folder, content, log) =>
            {
                var loader = Create("ImportWizard.AssayConfigLoader", content, log);
                loader.GetType().GetMethod("LoadFromProtocol").Invoke(loader, null);
                var sections = ((IEnumerable<ConfigSectionBase>)loader.GetType().GetMethod("EnumerateSections").Invoke(loader, null)).ToList();

                Assert.Equal(new[] { "MeasurementSection", "ParamEntrySection", "TransformParameterSection", "LayoutImportTarget", "OverviewSection", "TransformParameterSection" },
                    sections.Select(s => s.GetType().Name));
                Assert.Equal(assaySectionID.InputSampleIDs, sections[5].Id);

                // The targets as the program lists them: the data hub takes each section that is a target and the targets
                // of each that is a collection; the import configuration provider puts a collection's targets in its place.
                var targets = sections.SelectMany(s => s is IImportTarget t ? new[] { t } : s is IImportTargetCollection c ? c.Targets : Enumerable.Empty<IImportTarget>())
                    .SelectMany(t => t is IImportTargetCollection c ? c.Targets : new[] { t }).ToList();
                Assert.Equal(new[] { "Absorbance", "Plate IDs", "Field Data 1", "Dilution", "Standards", "Volumes", "Sample IDs" }, targets.Select(t => t.ImportTargetName));
                Assert.Equal(new[] { "Measurements Measurements", "ListNumeric ContainerIDs", "ListNumeric FieldData", "SingleNumeric Entry", "ListNumeric Other", "ListText LayoutOfParameters", "ListText SampleIDs" },
                    targets.Select(t => t.DataType + " " + t.KnownType));

                var files = new[] { "plate.csv", "ids.csv", "plates.csv", "fields.csv" }.Select(f => Path.Combine(folder, f)).ToArray();
                foreach (var file in files)
                {
                    File.WriteAllText(file, "A1,1\n");
                }

                var launch = new AnalysisArgumentsOperations().Parse(new[] { "/import-raw:" + files[0], "/import-sampleids:" + files[1], "/import-containerids:" + files[2], "/import-field:A:" + files[3] });
                var measurements = loader.GetType().GetProperty("Measurements").GetValue(loader);
                var protocol = Fake<IImportConfigProvider>(("GetAllImportTargets", _ => targets), ("get_SupportedMeasurements", _ => measurements), ("IsMeasurementsImportAllowed", _ => true));
                var setouts = ((ISetoutsCollection)Create("ImportWizard.ImportTargetsTask", launch, protocol, log)).Enumerate().ToList();

                Assert.Equal(new[] { "Absorbance", "Sample IDs", "Plate IDs", "Field Data 1" }, setouts.Select(s => s.ImportTarget.ImportTargetName));
                var resolver = Create("ImportWizard.CommandLineImporter", launch, new DiskFileSystem(log), log);
                Assert.Equal(files, setouts.Select(setout =>
                {
                    var args = new object[] { setout, null };
                    Assert.True((bool)resolver.GetType().GetMethod("TryResolveSource").Invoke(resolver, args));
                    return ((ImportSource)args[1]).File.Path;
                }));
            });
        }

        [Fact]
        public void AProtocolWithoutLayoutsOfTheNewerFormatIsNotLoaded()
        {
            var assay = Assay();
            assay.Layouts.Items = null;

            WithProtocol(assay, (folder, content, log) =>
            {
                var loader = Create("ImportWizard.AssayConfigLoader", content, log);

                var error = Assert.Throws<TargetInvocationException>(() => loader.GetType().GetMethod("LoadFromProtocol").Invoke(loader, null));

                Assert.IsType<NotImplementedException>(error.InnerException);
                Assert.Equal("Legacy assay.xml layouts are not currently supported.", error.InnerException.Message);
            });
        }

        private static assay Assay() => new assay
        {
            name = "Elisa",
            version = "10.0",
            Layouts = new assayLayouts { Width = 3, Height = 2, Items = new object[] { new SimpleLayout { Value = "1,1,1,2,5,1,5,1,5,2,5,3" } } },
            Measurements = new[]
            {
                new Matrix { Id = "Raw1", Name = "Absorbance", Type = MatrixType.Endpoint },
                new Matrix { Id = "Field1", Name = "Cells", Type = MatrixType.Field, FieldType = MatrixFieldType.Numeric },
            },
        };

        /// <summary>Packs the protocol into a package and opens it with the program's package content.</summary>
        private static void WithProtocol(assay assay, Action<string, IAssayPackageContent, Log> test)
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                var content = Directory.CreateDirectory(Path.Combine(folder, "content")).FullName;
                File.WriteAllText(Path.Combine(content, "Elisa.assay.xml"), ModelSerializer.SerializeToString(assay));
                var log = new Log();
                var fileStorage = new FileStorage(log);
                var sandbox = (NormeRex.PlugIns.IO.ISandbox)Activator.CreateInstance(typeof(FileStorage).Assembly.GetType("NormeRex.Desktop.IO.Sandbox", true), fileStorage, log, Path.Combine(folder, "sandbox"));
                var packages = new NormeRex.Packages.AssayPackageManager(fileStorage, sandbox, log);
                var protocolFile = Path.Combine(folder, "Elisa.assay-protocol");
                packages.Pack(content, protocolFile);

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
                    test(folder, opened, log);
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>An internal class of the Analysis program, made by its public constructor.</summary>
        private static object Create(string typeName, params object[] args)
        {
            return Activator.CreateInstance(typeof(ConfigSectionBase).Assembly.GetType(typeName, true), args);
        }

        /// <summary>A stand-in for the protocol's import configuration provider (it stands on the data hub).</summary>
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
