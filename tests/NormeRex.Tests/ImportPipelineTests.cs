using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NormeRex.Desktop;
using NormeRex.Desktop.Configuration;
using NormeRex.Desktop.DataImport;
using NormeRex.Factory;
using PlugInFactory = NormeRex.Factory.PlugInFactory;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Logging;
using Xunit;

namespace NormeRex.Tests
{
    /// <summary>
    /// The import methods found by ImportMethodProvider in the ImportMethods folder of the installation
    /// (MADLocations), and the admin data provider made by AssayDataProviderFactory.
    /// </summary>
    public class ImportPipelineTests : IDisposable
    {
        private readonly string _install = Path.Combine(Path.GetTempPath(), "nrx-install-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_install))
                Directory.Delete(_install, true);
        }

        private MADLocations Locations()
        {
            var storage = new MemoryStorage();
            ((IPrimitiveLocation)storage.Machine.MAD).SetString("InstallLocation", _install);
            return new MADLocations(storage);
        }

        /// <summary>
        /// An import method from outside the program, as an installation may add one: a concrete method (of the Script kind,
        /// which the program does not ship, unless another kind is given) and an abstract one.
        /// </summary>
        private static void WritePlugIn(string path, string kind = "Script")
        {
            var library = typeof(NormeRex.ImportMethods.Custom.Custom).Assembly.Location;
            var source = "using System.Collections.Generic; using System.Globalization; using NormeRex.Data.Import; using NormeRex.Data.Xml;\n" +
                         "using NormeRex.PlugIns.ImportMethod;\n" +
                         "namespace Shipped { public class ScriptMethod : IImportMethod {\n" +
                         "public ImportMethod Method => ImportMethod." + kind + "; public string Name => \"" + kind + "\"; public bool IsFallback => false; public int Priority => 1;\n" +
                         "public IImportResult Import(IImportFile file, IImportContext context) => null;\n" +
                         "public IImportResult ImportMultipleFiles(IEnumerable<IImportFile> files, IImportContext context) => null;\n" +
                         "public void SetSpecificCulture(CultureInfo cultureInfo) { } }\n" +
                         "public abstract class HalfMethod : ScriptMethod { } }";
            var compilation = Microsoft.CodeAnalysis.CSharp.CSharpCompilation.Create(
                Path.GetFileNameWithoutExtension(path),
                new[] { Microsoft.CodeAnalysis.CSharp.CSharpSyntaxTree.ParseText(source) },
                new[] { typeof(object).Assembly.Location, library }.Select(r => Microsoft.CodeAnalysis.MetadataReference.CreateFromFile(r)),
                new Microsoft.CodeAnalysis.CSharp.CSharpCompilationOptions(Microsoft.CodeAnalysis.OutputKind.DynamicallyLinkedLibrary));
            using (var stream = File.Create(path))
            {
                var emitted = compilation.Emit(stream);
                Assert.True(emitted.Success, string.Join("; ", emitted.Diagnostics));
            }
        }

        /// <summary>
        /// The built-in methods (Direct, Cells, ParseCells, MIS, Custom, Event), compiled into the library.
        /// </summary>
        private static readonly string[] BuiltIn = { "Cells", "Custom", "Direct", "Event", "MIS", "ParseCells" };

        [Fact]
        public void Import_methods_are_found_in_the_ImportMethods_folder_of_the_installation_beside_the_built_in_ones()
        {
            var locations = Locations();
            Directory.CreateDirectory(locations.ImportMethodsFolderPath);
            var plugIn = Path.Combine(locations.ImportMethodsFolderPath, "Shipped.dll");
            WritePlugIn(plugIn);
            File.WriteAllText(Path.Combine(locations.ImportMethodsFolderPath, "Broken.dll"), "not an assembly");
            var log = new TestLog();

            var provider = new ImportMethodProvider(locations, new ProxyFactory(log), new PlugInFactory(), log);

            Assert.Equal(BuiltIn.Concat(new[] { "Script" }).OrderBy(m => m), provider.Enumerate().Select(m => m.Method.ToString()).OrderBy(m => m));
            var method = provider[NormeRex.Data.Xml.ImportMethod.Script];
            Assert.Equal("Shipped.ScriptMethod", method.TypeName);
            Assert.Equal(plugIn, method.AssemblyPath);
            Assert.Equal(typeof(NormeRex.ImportMethods.Custom.Custom).Assembly.Location, provider[NormeRex.Data.Xml.ImportMethod.Custom].AssemblyPath);
            Assert.Contains(log.Lines, l => l.Contains("Broken.dll") && l.Contains("could not be loaded"));

            var created = provider.Create(method);
            Assert.Equal("Shipped.ScriptMethod", created.GetType().FullName);
            Assert.NotSame(created, provider.Create(method));
        }

        [Fact]
        public void A_method_in_the_ImportMethods_folder_is_taken_before_the_built_in_one_of_its_kind()
        {
            var locations = Locations();
            Directory.CreateDirectory(locations.ImportMethodsFolderPath);
            var plugIn = Path.Combine(locations.ImportMethodsFolderPath, "ShippedDirect.dll");
            WritePlugIn(plugIn, "Direct");
            var log = new TestLog();

            var provider = new ImportMethodProvider(locations, new ProxyFactory(log), new PlugInFactory(), log);

            Assert.Equal(BuiltIn, provider.Enumerate().Select(m => m.Method.ToString()).OrderBy(m => m));
            Assert.Equal(plugIn, provider[NormeRex.Data.Xml.ImportMethod.Direct].AssemblyPath);
        }

        [Fact]
        public void Without_an_ImportMethods_folder_the_built_in_methods_are_found()
        {
            var log = new TestLog();
            var provider = new ImportMethodProvider(Locations(), new ProxyFactory(log), new PlugInFactory(), log);

            Assert.Equal(BuiltIn, provider.Enumerate().Select(m => m.Method.ToString()).OrderBy(m => m));
            Assert.IsType<NormeRex.ImportMethods.Direct.Direct>(provider.Create(provider[NormeRex.Data.Xml.ImportMethod.Direct]));
        }

        [Fact]
        public void Admin_data_provider_keeps_the_data_root_and_the_folder_filters()
        {
            var storage = new MemoryStorage();
            using (var container = new DependencyContainer())
            {
                container.RegisterInstance<IPrimitiveStorage>(storage);
                container.RegisterInstance<INormeRexDesktopLocations>(new MADLocations(storage));
                container.RegisterInstance<ILog>(new TestLog());
                container.RegisterInstance<IPlugInFactory>(new PlugInFactory());
                var factory = new AssayDataProviderFactory(container);

                var provider = factory.Create();
                Assert.Equal("", provider.DataRootFilePath);
                provider.DataRootFilePath = _install;

                var again = factory.Create();
                Assert.Equal(_install, again.DataRootFilePath);
                Assert.Equal(new[] { "Protocols", "Measurements", "Results", "Layouts", "Reports", "XSLT", "Tweaks", "QC", "Curves", "Scripts" }, again.FolderNames);
                Assert.Equal("*.assay-protocol;*.apr", again.GetFileFilter("Protocols"));
                Assert.Equal("*.*", again.GetFileFilter("Measurements"));
                Assert.Null(again.GetFileFilter("QC"));
                Assert.Null(again.GetFileFilter("protocols"));
            }
        }

        /// <summary>
        /// Passed to the loader in the proxy's domain, so it is called back across domains.
        /// </summary>
        private class TestLog : MarshalByRefObject, ILog
        {
            public readonly List<string> Lines = new List<string>();
            public void SetApplicationName(string applicationName = null) { }
            public void Trace(string message, Exception exception = null) => Lines.Add(message);
            public void Debug(string message, Exception exception = null) => Lines.Add(message);
            public void Info(string message, Exception exception = null) => Lines.Add(message);
            public void Warn(string message, Exception exception = null) => Lines.Add(message);
            public void Error(string message, Exception exception = null) => Lines.Add(message);
            public void Fatal(string message, Exception exception = null) => Lines.Add(message);
        }
    }
}
