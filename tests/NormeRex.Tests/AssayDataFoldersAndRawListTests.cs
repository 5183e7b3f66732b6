using System;
using System.IO;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Import;
using NormeRex.Data.Xml;
using NormeRex.Desktop;
using NormeRex.Desktop.Configuration;
using NormeRex.Desktop.DataImport;
using NormeRex.Factory;
using PlugInFactory = NormeRex.Factory.PlugInFactory;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Licensing;
using NormeRex.PlugIns.Logging;
using Xunit;

namespace NormeRex.Tests
{
    /// <summary>
    /// The desktop's assay data (AssayData,
    /// registered by the desktop container as IAssayData) resolving the data folders under the data root that the admin data
    /// provider (AssayDataProvider, made by AssayDataProviderFactory) keeps; a raw list file read by the raw importer
    /// (beneath the Direct method, found by ImportMethodProvider in the ImportMethods folder).
    /// </summary>
    public class AssayDataFoldersAndRawListTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "nrx-audit-" + Guid.NewGuid().ToString("N"));

        public AssayDataFoldersAndRawListTests() => Directory.CreateDirectory(_dir);

        public void Dispose() => Directory.Delete(_dir, true);

        [Fact]
        public void Assay_data_resolves_the_data_folders_under_the_root_the_admin_data_provider_keeps()
        {
            var storage = new MemoryStorage();
            ((IPrimitiveLocation)storage.Machine.MAD).SetString("InstallLocation", Path.Combine(_dir, "install"));
            using (var container = new DependencyContainer())
            {
                // As NormeRexDesktopContainer registers them
                container.RegisterInstance<IPrimitiveStorage>(storage);
                container.RegisterInstance<INormeRexDesktopLocations>(new MADLocations(storage));
                container.RegisterInstance<ILog>(new TestLog());
                container.RegisterInstance<IPlugInFactory>(new PlugInFactory());
                container.RegisterInstance<ILicenseFeatures>(new NoFeatures());
                container.RegisterSingleton<AssayDataProviderFactory>();
                container.RegisterFactory<IAssayDataProvider>(c => c.Resolve<AssayDataProviderFactory>().Create());
                container.RegisterSingleton<IAssayData, AssayData>();
                var data = container.Resolve<IAssayData>();
                var root = Path.Combine(_dir, "Data");

                // A root that cannot be reached is refused with the user's message, and nothing is made
                var missing = Assert.Throws<ApplicationUserMessageException>(() => data.InitDataRoot(root));
                Assert.Equal("The Assay Data Folder Root path cannot be accessed at " + root + ". Please contact support for more information.", missing.Message);

                Directory.CreateDirectory(root);
                data.InitDataRoot(root);
                data.DataRootFilePath = root;

                Assert.Equal(root, container.Resolve<AssayDataProviderFactory>().Create().DataRootFilePath);
                Assert.Equal(new[] { "Curves", "Layouts", "Measurements", "Protocols", "QC", "Reports", "Results", "Scripts", "Tweaks", "XSLT" },
                    Directory.GetDirectories(root).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
                Assert.Equal(Path.Combine(root, "Protocols"), data.ProtocolsFolderPath);
                Assert.Equal(Path.Combine(root, "QC"), data.QualityControlFolderPath);
                Assert.Equal(Path.Combine(root, "Scripts", "Logs"), data.ScriptsLogsFolderPath);
                Assert.Equal(Path.Combine(root, "Settings"), data.SettingsFolderPath);
                Assert.Equal("*.assay-results;*.ars", data.GetFileFilter(Path.Combine(root, "Results", "Run 1.ars")));
                Assert.Equal("*.*", data.GetFileFilter(Path.Combine(_dir, "elsewhere.txt")));
            }
        }

        /// <summary>
        /// The built-in Direct method as the program finds it (in the library), created by the provider.
        /// </summary>
        private IImportMethod FindDirect()
        {
            var storage = new MemoryStorage();
            ((IPrimitiveLocation)storage.Machine.MAD).SetString("InstallLocation", Path.Combine(_dir, "install"));
            var log = new ProxyLog();
            var provider = new ImportMethodProvider(new MADLocations(storage), new ProxyFactory(log), new PlugInFactory(), log);
            return provider.Create(provider[Data.Xml.ImportMethod.Direct]);
        }

        [Fact]
        public void Raw_list_file_is_read_with_its_list_settings_and_a_list_that_is_no_number_list_is_refused()
        {
            var direct = FindDirect();
            var path = Path.Combine(_dir, "doses.csv");
            File.WriteAllLines(path, new[] { "Well;Dose;Note", "A1;0.5;x", "A2;;y", "A3;12.5;z" });
            var settings = ImportMethodSettings.DirectCsv(new ImportListParseSettings { SplitBy = ";", Columns = new[] { 1 }, SkipRows = 1 });

            var result = direct.Import(new TestFile(path), new TestContext(settings, DataType.ListNumeric));

            Assert.True(result.Success, result.ErrorMessage?.ToString());
            Assert.Equal(Data.Xml.ImportMethod.Direct, result.ImportedMethod);
            // The header skipped, the dose column kept, a blank read as zero
            Assert.Equal(new[] { "0.5", "0", "12.5" }, result.ListData);
            Assert.Equal(string.Join(Environment.NewLine, "0.5", "", "12.5"), result.RawData);

            // Without the list settings each whole line is a value: the header and the notes are no numbers
            var refused = Assert.Throws<InvalidListNumericException>(() => direct.Import(new TestFile(path), new TestContext(ImportMethodSettings.Default, DataType.ListNumeric)));
            Assert.Equal("The file does not contain a valid data for type ListNumeric. The raw data should contain numerical values on separate lines.", refused.Message);
        }

        private class TestFile : IImportFile
        {
            public TestFile(string path) => Path = path;
            public string Path { get; }
            public string MainFileName => System.IO.Path.GetFileName(Path);
            public DateTime CreatedDate => File.GetCreationTime(Path);
            public DateTime ModifiedDate => File.GetLastWriteTime(Path);
            public bool Exists => File.Exists(Path);
            public Stream OpenRead() => File.OpenRead(Path);
            public IFile WriteTo(IFolder folder) => throw new NotSupportedException();
        }

        private class TestContext : IImportContext
        {
            public TestContext(ImportMethodSettings settings, DataType dataType)
            {
                Settings = settings;
                DataType = dataType;
            }
            public DataType DataType { get; }
            public SupportedMeasurements Measurements => null;
            public NormeRex.Data.Layout.LayoutDetails.BaseLayout Layout => null;
            public ImportMethodSettings Settings { get; }
            public ImportConfig ImportConfig => null;
            public IPrimitiveStorage Storage => null;
            public ILog Log { get; } = new TestLog();
        }

        /// <summary>
        /// Passed to the loader in the proxy's domain, so it is called back across domains.
        /// </summary>
        private class ProxyLog : MarshalByRefObject, ILog
        {
            public void SetApplicationName(string applicationName = null) { }
            public void Trace(string message, Exception exception = null) { }
            public void Debug(string message, Exception exception = null) { }
            public void Info(string message, Exception exception = null) { }
            public void Warn(string message, Exception exception = null) { }
            public void Error(string message, Exception exception = null) { }
            public void Fatal(string message, Exception exception = null) { }
        }

        private sealed class NoFeatures : ILicenseFeatures
        {
            public bool HasFeature(Features featureId) => false;
            public bool HasFeature(string featureName) => false;
        }

        private sealed class TestLog : ILog
        {
            public void SetApplicationName(string applicationName = null) { }
            public void Trace(string message, Exception exception = null) { }
            public void Debug(string message, Exception exception = null) { }
            public void Info(string message, Exception exception = null) { }
            public void Warn(string message, Exception exception = null) { }
            public void Error(string message, Exception exception = null) { }
            public void Fatal(string message, Exception exception = null) { }
        }
    }
}
