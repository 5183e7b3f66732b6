namespace NormeRex.Tests
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Linq;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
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
    /// What the Analysis program's data hub stands on that builds without it: the import
    /// targets the hub offers for the protocol's Expression By Sample Group transforms (one indexed target a transform,
    /// for its group table), and the protocol loader's reload after the protocol's XML was rewritten.
    /// </summary>
    public class AnalysisHub2Tests
    {
        [Fact]
        public void EachExpressionBySampleGroupTransformGetsAnImportTargetForItsGroupTable()
        {
            // The transforms of a protocol in their order, as the hub reads them from its configuration.
            var targets = CreateImportTargets(ClassName.Average, ClassName.ExpressionBySampleGroup, ClassName.Median, ClassName.ExpressionBySampleGroup);

            var groups = (IImportTargetCollection)Assert.Single(targets);
            Assert.Equal(ImportTargetKnownType.ExpressionBySampleGroup, ((IImportTarget)groups).KnownType);
            var indexed = groups.Targets.Cast<ISelectableImportTarget>().ToList();
            Assert.Equal(new[] { 1, 3 }, indexed.Select(t => t.Index));
            Assert.Equal(new[] { "1. Expression By Sample Group", "2. Expression By Sample Group" }, indexed.Select(t => t.ElementName));
            Assert.Equal(new[] { "Expression By Sample Group 2", "Expression By Sample Group 4" }, indexed.Select(t => t.ImportTargetName));
            Assert.All(indexed, t => Assert.Same(groups, t.BaseTarget));
            Assert.All(indexed, t => Assert.Equal(DataType.ListText, t.DataType));
        }

        [Fact]
        public void AProtocolWithoutSampleGroupTransformsOffersNoSuchTarget()
        {
            Assert.Empty(CreateImportTargets(ClassName.Average, ClassName.BlankCorrection));
        }

        [Fact]
        public void AReloadOfTheRewrittenProtocolKeepsTheVersionFirstOpened()
        {
            WithProtocol(content =>
            {
                var loader = Activator.CreateInstance(typeof(ConfigSectionBase).Assembly.GetType("ImportWizard.AssayConfigLoader", true), content, new Log());
                var type = loader.GetType();
                type.GetMethod("LoadFromProtocol").Invoke(loader, null);

                var rewritten = ModelSerializer.DeserializeString<assay>(content.Protocol.AssayXml.OuterXml);
                rewritten.version = "10.2";
                File.WriteAllText(content.Protocol.AssayXmlFilePath, ModelSerializer.SerializeToString(rewritten));
                type.GetMethod("Configure").Invoke(loader, new object[] { new Version(10, 5) });

                Assert.Equal("10.2", ((assay)type.GetProperty("Assay").GetValue(loader)).version);
                Assert.Equal(new Version(10, 0), type.GetProperty("OriginalProtocolVersion").GetValue(loader));
            });
        }

        private static IImportTarget[] CreateImportTargets(params ClassName[] classNames)
        {
            var factory = typeof(ConfigSectionBase).Assembly.GetType("ImportWizard.ImportTargetFactory", true);
            return ((IEnumerable)factory.GetMethod("CreateImportTargets").Invoke(null, new object[] { classNames })).Cast<IImportTarget>().ToArray();
        }

        /// <summary>A protocol of a 3 x 2 plate and one endpoint matrix, packed and opened with the program's package content.</summary>
        private static void WithProtocol(Action<IAssayPackageContent> test)
        {
            var assay = new assay
            {
                name = "Elisa",
                version = "10.0",
                Layouts = new assayLayouts { Width = 3, Height = 2, Items = new object[] { new SimpleLayout { Value = "1,1,1,2,5,1,5,1,5,2,5,3" } } },
                Measurements = new[] { new Matrix { Id = "Raw1", Name = "Absorbance", Type = MatrixType.Endpoint } },
                sections = new[] { new assaySection { id = assaySectionID.Overview } },
            };
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                var contentFolder = Directory.CreateDirectory(Path.Combine(folder, "content")).FullName;
                File.WriteAllText(Path.Combine(contentFolder, "Elisa.assay.xml"), ModelSerializer.SerializeToString(assay));
                var log = new Log();
                var fileStorage = new FileStorage(log);
                var sandbox = (NormeRex.PlugIns.IO.ISandbox)Activator.CreateInstance(typeof(FileStorage).Assembly.GetType("NormeRex.Desktop.IO.Sandbox", true), fileStorage, log, Path.Combine(folder, "sandbox"));
                var packages = new NormeRex.Packages.AssayPackageManager(fileStorage, sandbox, log);
                var protocolFile = Path.Combine(folder, "Elisa.assay-protocol");
                packages.Pack(contentFolder, protocolFile);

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
                    test(opened);
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>A stand-in answering every call with the default of its return type.</summary>
        private static T Fake<T>() => (T)new DefaultsProxy(typeof(T)).GetTransparentProxy();

        private class DefaultsProxy : RealProxy
        {
            public DefaultsProxy(Type type) : base(type)
            {
            }

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                var returnType = ((System.Reflection.MethodInfo)call.MethodBase).ReturnType;
                var result = returnType.IsValueType && returnType != typeof(void) ? Activator.CreateInstance(returnType) : null;
                return new ReturnMessage(result, call.Args, call.ArgCount, call.LogicalCallContext, call);
            }
        }
    }
}
