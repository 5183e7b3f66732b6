namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Xml;
    using NormeRex.Desktop.Explorer.ViewModels;
    using NormeRex.Desktop.Impersonation;
    using NormeRex.Desktop.IO;
    using NormeRex.Desktop.Security;
    using NormeRex.Packages;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Desktop;
    using NormeRex.PlugIns.IO;
    using NormeRex.PlugIns.Packages;
    using NormeRex.Desktop.Explorer.Helpers;
    using NormeRex.Desktop.Explorer.Navigation;
    using NormeRex.Desktop.Logging;
    using NormeRex.PlugIns.Configuration;
    using Xunit;

    /// <summary>
    /// The Explorer shell. Its folder-step history (back and forward, as the main window's
    /// Backward/Forward commands use it) and its portable user settings file.
    /// </summary>
    public class ExplorerShellTests
    {
        [Fact]
        public void FolderStepsGoBackAndForwardAndANewStepDropsTheForwardHistory()
        {
            var navigation = new MExplorerNavigationService();
            var seen = new List<string>();
            navigation.Navigated += (from, to) => seen.Add(from.Id + ">" + to.Id);

            navigation.NavigateTo(new StepParameters("welcome", null));
            navigation.NavigateTo(new StepParameters("protocols", @"C:\Data\Protocols"));
            navigation.NavigateTo(new StepParameters("results", @"C:\Data\Results"));

            navigation.GoBack();
            Assert.Equal("protocols", navigation.CurrentStep.Id);
            Assert.Equal(@"C:\Data\Protocols", navigation.CurrentStep.Configuration);
            Assert.True(navigation.CanGoForward);

            navigation.GoForward();
            Assert.Equal("results", navigation.CurrentStep.Id);

            navigation.GoBack();
            navigation.NavigateTo(new StepParameters("layouts", null));
            Assert.False(navigation.CanGoForward);

            navigation.GoBack();
            navigation.GoBack();
            Assert.Equal("welcome", navigation.CurrentStep.Id);
            // The empty step before the first page is never pushed, so there is nothing further back.
            Assert.False(navigation.CanGoBack);
            Assert.Throws<NavigationException>(() => navigation.GoBack());
            Assert.Equal(">welcome", seen[0]);
            Assert.Equal("results>protocols", seen[3]);
        }

        [Fact]
        public void ClearedHistoryStartsOverWithoutRaisingNavigated()
        {
            var navigation = new MExplorerNavigationService();
            navigation.NavigateTo(new StepParameters("welcome", null));
            navigation.NavigateTo(new StepParameters("protocols", null));
            var raised = 0;
            navigation.Navigated += (from, to) => raised++;

            navigation.ClearHistory();

            Assert.Equal(0, raised);
            Assert.Null(navigation.CurrentStep.Id);
            Assert.False(navigation.CanGoBack);
            Assert.Throws<NavigationException>(() => navigation.GoForward());
            navigation.NavigateTo(new StepParameters("nivo", null));
            Assert.False(navigation.CanGoBack);
        }

        [Fact]
        public void UserSettingsAreSavedPerMachineOrRoamingAndReadBackByTheNextProvider()
        {
            var folder = Path.Combine(Path.GetTempPath(), "explorer-settings-" + Guid.NewGuid().ToString("N"));
            try
            {
                var locations = new Locations(Path.Combine(folder, "LocalAppData"));
                var width = Property("WindowWidth", roaming: false);
                var root = Property("AssayDataRoot", roaming: true);
                var values = new SettingsPropertyValueCollection
                {
                    new SettingsPropertyValue(width) { SerializedValue = "1024" },
                    new SettingsPropertyValue(root) { SerializedValue = @"D:\Assay Data" },
                };

                new PortableSettingsProvider(locations, new Log()).SetPropertyValues(new SettingsContext(), values);

                var file = new XmlDocument();
                file.Load(Path.Combine(locations.LocalAppData, "user.settings"));
                Assert.Equal("1024", file.SelectSingleNode("Settings/" + Environment.MachineName + "/WindowWidth").InnerText);
                Assert.Equal(@"D:\Assay Data", file.SelectSingleNode("Settings/AssayDataRoot").InnerText);

                var props = new SettingsPropertyCollection { width, root, Property("Missing", roaming: false) };
                var read = new PortableSettingsProvider(locations, new Log()).GetPropertyValues(new SettingsContext(), props);
                Assert.Equal("1024", read["WindowWidth"].SerializedValue);
                Assert.Equal(@"D:\Assay Data", read["AssayDataRoot"].SerializedValue);
                Assert.Equal(string.Empty, read["Missing"].SerializedValue);
            }
            finally
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }

        [Fact]
        public void AMissingSettingReadsItsDefaultAndANullValueDoesNotStopTheSave()
        {
            var folder = Path.Combine(Path.GetTempPath(), "explorer-settings-" + Guid.NewGuid().ToString("N"));
            try
            {
                var locations = new Locations(folder);
                var root = Property("AssayDataRoot", roaming: true);
                root.DefaultValue = @"C:\Assay Data";
                var width = Property("WindowWidth", roaming: false);

                var read = new PortableSettingsProvider(locations, new Log()).GetPropertyValues(new SettingsContext(), new SettingsPropertyCollection { root });
                Assert.Equal(@"C:\Assay Data", read["AssayDataRoot"].SerializedValue);

                new PortableSettingsProvider(locations, new Log()).SetPropertyValues(new SettingsContext(), new SettingsPropertyValueCollection
                {
                    new SettingsPropertyValue(root) { SerializedValue = null },
                    new SettingsPropertyValue(width) { SerializedValue = "800" },
                });
                var file = new XmlDocument();
                file.Load(Path.Combine(folder, "user.settings"));
                Assert.Equal("800", file.SelectSingleNode("Settings/" + Environment.MachineName + "/WindowWidth").InnerText);
            }
            finally
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }

        [Fact]
        public void AnUnreadableSettingsFileIsReadAsEmptyAndOverwrittenOnSave()
        {
            var folder = Path.Combine(Path.GetTempPath(), "explorer-settings-" + Guid.NewGuid().ToString("N"));
            try
            {
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, "user.settings"), "<Settings><broken>");
                var provider = new PortableSettingsProvider(new Locations(folder), new Log());
                var width = Property("WindowWidth", roaming: false);

                var read = provider.GetPropertyValues(new SettingsContext(), new SettingsPropertyCollection { width });
                Assert.Equal(string.Empty, read["WindowWidth"].SerializedValue);

                provider.SetPropertyValues(new SettingsContext(), new SettingsPropertyValueCollection { new SettingsPropertyValue(width) { SerializedValue = "800" } });
                var file = new XmlDocument();
                file.Load(Path.Combine(folder, "user.settings"));
                Assert.Equal("800", file.SelectSingleNode("Settings/" + Environment.MachineName + "/WindowWidth").InnerText);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void AProtocolRequestIsPackedWithItsDescriptionAndNoUnchosenAttachments()
        {
            var folder = Path.Combine(Path.GetTempPath(), "explorer-request-" + Guid.NewGuid().ToString("N"));
            var zip = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "ProtocolRequest.zip");
            try
            {
                var log = new Log();
                var sandbox = new Sandbox(Path.Combine(folder, "sandbox"));
                var container = new DependencyContainer();
                container.RegisterInstance<NormeRex.PlugIns.Logging.ILog>(log);
                container.RegisterInstance<ISandbox>(sandbox);
                container.RegisterFactory<IFileDialog>(c => null);
                container.RegisterFactory<IAssayData>(c => null);
                container.RegisterInstance<IAssayPackageManager>(new AssayPackageManager(new FileStorage(log), sandbox, log));
                container.RegisterInstance<IProtectedFileOperations>(new ImpersonatedFileOperations(new SecurityConfiguration(), new NativeImpersonation(), log));
                var request = new RequestProtocolWindowViewModel(container)
                {
                    Manufacturer = "Kits Ltd",
                    ProductCode = "K-42",
                    Description = "TNF-alpha ELISA",
                };

                var path = request.CreateRequest();

                Assert.Equal(zip, path);
                var unpacked = Path.Combine(folder, "unpacked");
                ZipFile.ExtractToDirectory(path, unpacked);
                Assert.Equal(new[] { "protocolRequest.xml" }, Directory.GetFiles(unpacked).Select(Path.GetFileName).ToArray());
                var root = new XmlDocument();
                root.Load(Path.Combine(unpacked, "protocolRequest.xml"));
                Assert.Equal("K-42", root.DocumentElement.GetAttribute("ProductCode"));
                Assert.Equal(string.Empty, root.DocumentElement.GetAttribute("AssayName"));
                Assert.Equal(string.Empty, root.DocumentElement.GetAttribute("ExampleRawDataFileName"));
                Assert.Equal("TNF-alpha ELISA", root.DocumentElement["Description"].InnerText);
                // The staging folder under the sandbox is gone once the zip is made.
                Assert.False(Directory.Exists(Path.Combine(sandbox.Root, "ProtocolRequestTmp")));
            }
            finally
            {
                File.Delete(zip);
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }

        private static SettingsProperty Property(string name, bool roaming)
        {
            var property = new SettingsProperty(name) { PropertyType = typeof(string), SerializeAs = SettingsSerializeAs.String };
            if (roaming)
            {
                property.Attributes.Add(typeof(SettingsManageabilityAttribute), new SettingsManageabilityAttribute(SettingsManageability.Roaming));
            }

            return property;
        }

        private sealed class Sandbox : ISandbox
        {
            public Sandbox(string root) { Root = root; Directory.CreateDirectory(root); }
            public string Root { get; }
            public string Path => Root;
            public string Name => System.IO.Path.GetFileName(Root);
            public ISandbox CreateNested(string name = null) => new Sandbox(System.IO.Path.Combine(Root, name ?? Guid.NewGuid().ToString("N")));
            public string GeneratePath(string fileExtension, string subDirectory = null) => System.IO.Path.Combine(Root, Guid.NewGuid().ToString("N") + fileExtension);
            public bool Exists() => Directory.Exists(Root);
            public void Create() => Directory.CreateDirectory(Root);
            public void Delete(bool recursive) => Directory.Delete(Root, recursive);
            public void Dispose() { }
            public IEnumerable<IFolder> EnumerateFolders() => throw new NotSupportedException();
            public IReadOnlyList<IFile> GetFiles(string pattern = "*", bool recursive = false) => throw new NotSupportedException();
            public IEnumerable<IFile> EnumerateFiles(string pattern = "*", bool recursive = false) => throw new NotSupportedException();
            public IFolder GetSubFolder(string folderName) => throw new NotSupportedException();
            public IFile GetFile(string fileName) => throw new NotSupportedException();
            public IFile GetUniqueFile(string fileNameCore, string ext, bool allowNonIndexed = false) => throw new NotSupportedException();
        }

        private class Locations : INormeRexDesktopLocations
        {
            public Locations(string localAppData) { LocalAppData = localAppData; }
            public string LocalAppData { get; }
            public string InstallationFolder => LocalAppData;
            public string CommonAppData => LocalAppData;
            public string AssayDataConfigFilePath => null;
            public string ExplorerAppPath => null;
            public string AnalysisAppPath => null;
            public string AnalysisLauncherAppPath => null;
            public string LayoutEditorAppPath => null;
            public string SecurityBackupAppPath => null;
            public string SecurityWizardAppPath => null;
            public string SecuritySummaryAppPath => null;
            public string SecurityManagementAppPath => null;
            public string ProtocolEditorAppPath => null;
            public string ExportMethodsFolderPath => null;
            public string ImportMethodsFolderPath => null;
            public string PrecannedDataFolder => null;
            public string WocFolder => null;
            public string HelpFolder => null;
            public string PluginsFolder => null;
        }
    }
}
