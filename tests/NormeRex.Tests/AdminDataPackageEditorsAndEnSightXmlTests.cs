namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using NormeRex.Common.Desktop.Configuration;
    using NormeRex.Desktop.AdminDataProvider;
    using NormeRex.Desktop.Launcher;
    using NormeRex.Desktop.Logging;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.Launcher;
    using NormeRex.PlugIns.Notifications;
    using MisNet;
    using Xunit;

    /// <summary>
    /// The admin data provider (NormeRex.Desktop.AdminDataProvider) gives AdminData
    /// the data root and its folders; PackageEditors (NormeRexDesktopContainer registers them) start the Quick Protocol
    /// Editor and the Analysis Launcher with the quoted package path; MisNetEnSightXml's EnSight XML reader (the plug-in
    /// MisNet's MisNetManager loads for the legacy software) reads an endpoint export into the legacy readings, and
    /// MisNetEnSightXml20's reader an EnSight 2.0 export.
    /// </summary>
    [Collection("log4net")]
    public class AdminDataPackageEditorsAndEnSightXmlTests : IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "NormeRexAudit2" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly Log log = new Log();

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void AdminDataProviderKeepsTheDataRootAndGivesItsFoldersAndFilters()
        {
            var root = Path.Combine(folder, "Data");
            // The provider keeps the data root in the user's registry: Mono keeps it in MONO_REGISTRY_PATH
            var found = RegistryDomain.Run(Path.Combine(folder, "registry"), (AdminFolders folders) => folders.Initialize(root));

            Assert.Equal(root, found[0]);
            Assert.Equal(Path.Combine(root, "Measurements"), found[1]);
            Assert.Equal(Path.Combine(root, "Layouts"), found[2]);
            Assert.Equal("*.assay-protocol;*.apr", found[3]);
            Assert.Equal("*.*", found[4]);
            foreach (var name in new[] { "Protocols", "Measurements", "Results", "Layouts", "Reports", "XSLT", "Tweaks", "QC", "Curves", "Scripts" })
                Assert.True(Directory.Exists(Path.Combine(root, name)), name);
        }

        /// <summary> AdminData over the admin data provider, as the desktop programs make it from their configuration. </summary>
        public class AdminFolders : MarshalByRefObject
        {
            public string[] Initialize(string root)
            {
                var adminData = new AdminData(new AdminDataProviderSimple());
                adminData.DataRootFilePath = root;
                adminData.InitializeDataRootFolder(root, feature => false);

                // A new provider reads the data root the first one stored
                var again = new AdminData(new AdminDataProviderSimple());
                return new[]
                {
                    again.DataRootFilePath,
                    again.MeasurementsFolderPath,
                    again.LayoutsFolderPath,
                    again.GetFileFilter(Path.Combine(root, "Protocols", "assay.assay-protocol")),
                    again.GetFileFilter(Path.Combine(root, "Measurements", "plate.csv")),
                };
            }
        }

        [Fact]
        public void PackageEditorsStartTheProtocolEditorAndTheLauncherWithTheQuotedPackagePath()
        {
            if (Environment.OSVersion.Platform != PlatformID.Unix)
                return;
            var editorOutput = Path.Combine(folder, "editor.txt");
            var launcherOutput = Path.Combine(folder, "launcher.txt");
            var locations = new DesktopLocations(Program("editor.sh", editorOutput), Program("launcher.sh", launcherOutput));
            var package = Path.Combine(folder, "My Assay.assay-protocol");
            File.WriteAllText(package, "<assay/>");
            var notifications = new Notifications();
            IPackageEditors editors = new PackageEditors(notifications, locations, log);

            editors.OpenProtocolEditor(package);
            editors.OpenLauncher(package);

            Assert.Equal(package + "|", WaitFor(editorOutput));
            Assert.Equal(package + "|", WaitFor(launcherOutput));
            Assert.Equal(new[] { "Opening" }, notifications.Shown);

            // A program that cannot be started is told with its name
            editors = new PackageEditors(notifications, new DesktopLocations(Path.Combine(folder, "none"), Path.Combine(folder, "none")), log);
            editors.OpenLauncher(package);
            Assert.StartsWith("NormeRex Desktop Analysis Launcher could not be started", notifications.Shown.Last());
        }

        private static string EnSightPoint(int n, string well, string element, string value) =>
            $"<dp{n} wellId=\"{well}\" plateNr=\"1\" plateBC=\"BC-9 \" plateIteration=\"1\" iteration=\"1\" time=\"0\"><{element} isPrimaryResult=\"true\">{value}</{element}></dp{n}>";

        [Fact]
        public void EnSightXmlEndpointExportIsReadIntoTheLegacyReadings()
        {
            var file = Path.Combine(folder, "screen.xml");
            File.WriteAllText(file, "<export><protocol id=\"7\" revision=\"2\" name=\"Viability\" owner=\"ann\">"
                + "<plateType name=\"96 Standard\" /><plateMap wellsX=\"12\" wellsY=\"8\" /></protocol>"
                + "<screen number=\"3\"><measurementData>"
                + "<operationData operationName=\"Abs\" technologyAbreviation=\"ABS\">" + EnSightPoint(1, "A1", "absorbance", "0.25") + EnSightPoint(2, "B2", "absorbance", "1.5") + "</operationData>"
                + "<operationData operationName=\"Glow\" technologyAbreviation=\"LUM\">" + EnSightPoint(1, "A1", "luminescence", "300") + "</operationData>"
                + "</measurementData></screen></export>");
            var importer = new MisNetEnSightXml.ImportStandard();

            Assert.True(importer.IsCompatible(file, "<ImportScript />", out ImportInfo info));
            Assert.True(info.IsReadingTypeEndpoint);
            Assert.Equal(1, info.NumPlates);
            Assert.Equal(12, info.PlateWidth);
            Assert.Equal(2, info.NumMatrices);

            // Import takes the legacy readings collection (its interface is an embedded type of the library)
            var readings = new MCREADINGSLib.Readings();
            var arguments = new object[] { readings, file, "<ImportScript />", null };
            Assert.True((bool)typeof(MisNetEnSightXml.ImportStandard).GetMethods().Single(m => m.Name == "Import" && m.GetParameters().Length == 4).Invoke(importer, arguments));
            Assert.Equal(new[] { "Abs", "Glow" }, (string[])arguments[3]);
            Assert.Equal(new[] { "0:0:0.25", "0:13:1.5", "1:0:300" },
                ((System.Collections.IEnumerable)(object)readings).Cast<MCREADINGSLib.SingleReadData>().Select(r => $"{r.Matrix}:{r.ID}:{r.Reading.ToString(System.Globalization.CultureInfo.InvariantCulture)}"));
            Assert.Equal("P7V2S3", importer.AdditionalParams.Single(p => p.ShortName == "ScreenID").Value);
            Assert.Equal("BC-9", importer.AdditionalParams.Single(p => p.ShortName == "PlateBarCode").Value);

            // A file without a plate map is no EnSight export
            File.WriteAllText(file, "<export><protocol /></export>");
            Assert.False(new MisNetEnSightXml.ImportStandard().IsCompatible(file, "<ImportScript />", out info));
            Assert.Null(info);
        }

        [Fact]
        public void AnEnSightFileThatIsNotXmlIsNotCompatible()
        {
            var file = Path.Combine(folder, "broken.xml");
            File.WriteAllText(file, "<export><protocol>");

            Assert.False(new MisNetEnSightXml.ImportStandard().IsCompatible(file, "<ImportScript />", out ImportInfo info));
            Assert.Null(info);
            Assert.False(new MisNetEnSightXml20.ImportStandard().IsCompatible(file, "<ImportScript />", out info));
            Assert.Null(info);
        }

        [Fact]
        public void EnSight20XmlEndpointExportIsReadIntoTheLegacyReadings()
        {
            var file = Path.Combine(folder, "screen20.xml");
            File.WriteAllText(file, "<export version=\"2.0.0\"><protocol guid=\"p-2\" name=\"Viability\" owner=\"ann\">"
                + "<plateType name=\"96 Standard\" /><plateMap wellsX=\"12\" wellsY=\"8\" /><screen guid=\"s-1\"><measurementData>"
                + "<operationData operationName=\"Abs\" technologyAbreviation=\"ABS\">" + EnSightPoint(1, "A1", "absorbance", "0.25") + EnSightPoint(2, "B2", "absorbance", "1.5") + "</operationData>"
                + "<operationData operationName=\"Glow\" technologyAbreviation=\"LUM\">" + EnSightPoint(1, "A1", "luminescence", "300") + "</operationData>"
                + "</measurementData></screen></protocol></export>");
            var importer = new MisNetEnSightXml20.ImportStandard();

            Assert.True(importer.IsCompatible(file, "<ImportScript />", out ImportInfo info));
            Assert.True(info.IsReadingTypeEndpoint);
            Assert.Equal(1, info.NumPlates);
            Assert.Equal(2, info.NumMatrices);

            var readings = new MCREADINGSLib.Readings();
            var arguments = new object[] { readings, file, "<ImportScript />", null };
            Assert.True((bool)typeof(MisNetEnSightXml20.ImportStandard).GetMethods().Single(m => m.Name == "Import" && m.GetParameters().Length == 4).Invoke(importer, arguments));
            Assert.Equal(new[] { "Abs", "Glow" }, (string[])arguments[3]);
            Assert.Equal(new[] { "0:0:0.25", "0:13:1.5", "1:0:300" },
                ((System.Collections.IEnumerable)(object)readings).Cast<MCREADINGSLib.SingleReadData>().Select(r => $"{r.Matrix}:{r.ID}:{r.Reading.ToString(System.Globalization.CultureInfo.InvariantCulture)}"));
        }

        private string Program(string name, string output)
        {
            var program = Path.Combine(folder, name);
            File.WriteAllText(program, "#!/bin/sh\nprintf '%s|' \"$@\" > \"" + output + "\"\n");
            Process.Start("chmod", "+x \"" + program + "\"").WaitForExit();
            return program;
        }

        private static string WaitFor(string output)
        {
            for (var i = 0; i < 100 && !(File.Exists(output) && File.ReadAllText(output).Length > 0); i++)
                Thread.Sleep(100);
            return File.ReadAllText(output);
        }

        private sealed class Notifications : INotificationService
        {
            public List<string> Shown { get; } = new List<string>();
            public NotificationOptions DefaultOptions { get; } = new NotificationOptions();
            public IDisposable Show(string content, string header = "NormeRex", NotificationType type = NotificationType.Information, NotificationOptions overrideOptions = null)
            {
                Shown.Add(content);
                return new MemoryStream();
            }
            public INotificationController ShowPuppet(string content, string header = "NormeRex", NotificationType type = NotificationType.Information, NotificationOptions overrideOptions = null) => throw new NotSupportedException();
            public void Dispose() { }
        }

        private sealed class DesktopLocations : INormeRexDesktopLocations
        {
            public DesktopLocations(string protocolEditor, string analysisLauncher)
            {
                ProtocolEditorAppPath = protocolEditor;
                AnalysisLauncherAppPath = analysisLauncher;
            }
            public string ProtocolEditorAppPath { get; }
            public string AnalysisLauncherAppPath { get; }
            public string AnalysisAppPath => null;
            public string InstallationFolder => Path.GetDirectoryName(ProtocolEditorAppPath);
            public string LocalAppData => InstallationFolder;
            public string CommonAppData => InstallationFolder;
            public string AssayDataConfigFilePath => null;
            public string ExplorerAppPath => null;
            public string LayoutEditorAppPath => null;
            public string SecurityBackupAppPath => null;
            public string SecurityWizardAppPath => null;
            public string SecuritySummaryAppPath => null;
            public string SecurityManagementAppPath => null;
            public string ExportMethodsFolderPath => null;
            public string ImportMethodsFolderPath => null;
            public string PrecannedDataFolder => null;
            public string WocFolder => null;
            public string HelpFolder => null;
            public string PluginsFolder => null;
        }
    }
}
