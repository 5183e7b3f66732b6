using System;
using System.IO;
using System.Linq;
using NormeRex.Desktop;
using NormeRex.Desktop.Configuration;
using NormeRex.Factory;
using PlugInFactory = NormeRex.Factory.PlugInFactory;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Licensing;
using NormeRex.PlugIns.Logging;
using Xunit;

namespace NormeRex.Tests
{
    /// <summary>
    /// Audit of issues 8, 12 and 13: the jobs that had no test yet. Issue 8: the desktop's assay data (211's AssayData,
    /// registered by 048's container as IAssayData) resolving the data folders under the data root that the admin data
    /// provider (032's AssayDataProvider, made by 211's factory) keeps.
    /// </summary>
    public class IssueAuditTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "nrx-audit-" + Guid.NewGuid().ToString("N"));

        public IssueAuditTests() => Directory.CreateDirectory(_dir);

        public void Dispose() => Directory.Delete(_dir, true);

        [Fact]
        public void Assay_data_resolves_the_data_folders_under_the_root_the_admin_data_provider_keeps()
        {
            var storage = new MemoryStorage();
            ((IPrimitiveLocation)storage.Machine.MAD).SetString("InstallLocation", Path.Combine(_dir, "install"));
            using (var container = new DependencyContainer())
            {
                // As 048's NormeRexDesktopContainer registers them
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
