namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using NormeRex.Common.Desktop;
    using NormeRex.Common.Desktop.ApplicationHelpers;
    using NormeRex.Common.Desktop.Configuration;
    using NormeRex.Data;
    using NormeRex.Data.Xml;
    using NormeRex.PlugIns.Interfaces.Desktop;
    using Xunit;
    using FileType = NormeRex.Data.Xml.FileType;
    using RecentFilesManager = NormeRex.Common.Desktop.RecentFilesManager;
    using ReportFormat = NormeRex.Common.Desktop.ApplicationHelpers.ReportFormat;

    /// <summary>
    /// The desktop shared services of NormeRex.Common.Desktop as the Analysis program uses them: its command line
    /// (the launch parameters the launcher writes and the program reads back), the recent files list it writes on each
    /// save, and the sample layout files. NormeRexDesktopContainer is tested in DesktopContainerProgramsTests.
    /// </summary>
    public class DesktopContainerTests : IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void AnalysisCommandLineIsParsedAndRebuiltForTheNextLaunch()
        {
            var args = new[]
            {
                @"C:\Assays\ELISA.assay-protocol", @"/import-raw:""C:\Raw data\plate 1.txt""", "/CALC",
                @"/import-tweaks:C:\t.xml:saveprotocol", @"/export-report:xslt1:html:C:\s.xsl:nolaunch", "/tab:2", "/exit",
            };

            var parameters = AnalysisLaunchParameters.ParseCommandLineParameters(args);

            Assert.Equal(@"C:\Assays\ELISA.assay-protocol", parameters.AssayPackageFilePath);
            Assert.Equal(@"C:\Raw data\plate 1.txt", parameters.RawDataFilePath);
            Assert.True(parameters.Calculate && parameters.Exit && !parameters.Print);
            Assert.Equal(@"C:\t.xml", parameters.TweaksFilePath);
            Assert.True(parameters.TweaksSaveProtocol);
            Assert.Equal(ReportFormat.Xslt, parameters.ReportFormat);
            Assert.Equal("html", parameters.XsltOutputExtension);
            Assert.Equal(@"C:\s.xsl", parameters.XsltFilePath);
            Assert.True(parameters.ReportNoLaunch);
            Assert.Equal(2, parameters.InitialTab);

            // The launcher stores the rebuilt line in a file and starts the program with "@file".
            var file = Path.Combine(folder, "launch.txt");
            File.WriteAllText(file, parameters.ToString());
            var again = AnalysisLaunchParameters.ParseCommandLineParameters(new[] { "@" + file });
            Assert.Equal(parameters.ToString(), again.ToString());
            Assert.Equal(@"C:\Raw data\plate 1.txt", again.RawDataFilePath);
            Assert.Equal(@"C:\s.xsl", again.XsltFilePath);
        }

        [Fact]
        public void CommandLineWithoutAnAssayFileParsesEveryArgument()
        {
            var parameters = AnalysisLaunchParameters.ParseCommandLineParameters(new[] { @"/import-field:B:C:\f.txt", "/export-report:pdf", "/tab:x" });

            Assert.Equal(string.Empty, parameters.AssayPackageFilePath);
            Assert.Equal("B", parameters.FieldDataIndex);
            Assert.Equal(@"C:\f.txt", parameters.FieldDataFilePath);
            Assert.Equal(ReportFormat.Pdf, parameters.ReportFormat);
            Assert.False(parameters.ReportNoLaunch);
            Assert.Equal(0, parameters.InitialTab);
            Assert.Equal(ReportFormat.Unknown, AnalysisLaunchParameters.ParseCommandLineParameters(new string[0]).ReportFormat);
        }

        [Fact]
        public void AnEmptyCommandFileGivesNoParameters()
        {
            var file = Path.Combine(folder, "launch.txt");
            File.WriteAllText(file, " \r\n");

            var parameters = AnalysisLaunchParameters.ParseCommandLineParameters(new[] { "@" + file });

            Assert.Equal(ReportFormat.Unknown, parameters.ReportFormat);
            Assert.False(parameters.Calculate);
            Assert.Null(NormeRex.Desktop.Shared.AnalysisLaunchParameters.ParseCommandLineParameters(new[] { "@" + file }).AssayPackageFilePath);
        }

        [Fact]
        public void RecentFilesKeepOneEntryAFileNewestLastAndOnlyAssayFiles()
        {
            WithRecentFilesIn(folder, () =>
            {
                RecentFilesManager.Initialize();
                RecentFilesManager.DeleteRecentFiles();

                RecentFilesManager.InsertFile(@"C:\Data\a.assay-protocol");
                RecentFilesManager.InsertFile(@"C:\Data\b.assay-results");
                RecentFilesManager.InsertFile(@"C:\Data\notes.txt");
                RecentFilesManager.InsertFile(@"C:\Data\a.assay-protocol");

                var all = RecentFilesManager.LoadRecentFiles();
                Assert.Equal(new[] { @"C:\Data\b.assay-results", @"C:\Data\a.assay-protocol" }, all.Select(f => f.Path));
                Assert.Equal("Result Protocol", string.Join(" ", all.Select(f => f.Type)));
                Assert.Equal(@"C:\Data\a.assay-protocol", RecentFilesManager.LoadRecentFiles(FileType.Protocol).Single().Path);

                RecentFilesManager.DeleteRecentFiles(FileType.Result);
                Assert.Equal(FileType.Protocol, RecentFilesManager.LoadRecentFiles().Single().Type);
            });
        }

        [Fact]
        public void RecentFilesKeepTwentyOfATypeDroppingTheOldest()
        {
            WithRecentFilesIn(folder, () =>
            {
                RecentFilesManager.Initialize();
                RecentFilesManager.DeleteRecentFiles();
                RecentFilesManager.InsertFile(@"C:\Data\r.assay-results");
                for (var i = 0; i < 21; i++)
                    RecentFilesManager.InsertFile(@"C:\Data\p" + i + ".assay-protocol");

                var protocols = RecentFilesManager.LoadRecentFiles(FileType.Protocol);
                Assert.Equal(20, protocols.Count);
                Assert.Equal(@"C:\Data\p1.assay-protocol", protocols.First().Path);
                Assert.Single(RecentFilesManager.LoadRecentFiles(FileType.Result));
            });
        }

        [Fact]
        public void DataRootFolderIsMadeWithTheProvidersFoldersAndTheirFilters()
        {
            var root = Path.Combine(folder, "Data");
            var adminData = new AdminData(new FolderList { DataRootFilePath = root });

            adminData.InitializeDataRootFolder(root, feature => false);

            Assert.True(Directory.Exists(Path.Combine(root, "Protocols")) && Directory.Exists(Path.Combine(root, "Measurements")) && Directory.Exists(Path.Combine(root, "Results")));
            Assert.Equal(Path.Combine(root, "Measurements"), adminData.MeasurementsFolderPath);
            Assert.Equal("*.assay-results", adminData.GetFileFilter(Path.Combine(root, "Results", "run 1.assay-results")));
            Assert.Equal("*.*", adminData.GetFileFilter(Path.Combine(folder, "elsewhere.txt")));
            // Folders are found by their place in the enum: a provider without a Layouts folder has none.
            Assert.Throws<NotSupportedException>(() => adminData.LayoutsFolderPath);
            // A root that is not a full path is refused before anything is copied into it.
            Assert.Throws<ApplicationUserMessageException>(() => adminData.InitializeDataRootFolder("Data", feature => false));
        }

        [Fact]
        public void UserLayoutFilesAreReadAndUnreadableOnesSkipped()
        {
            var layout = new UserLayoutType { Type = LayoutType.Rack, TypeSpecified = true };
            Assert.True(ModelSerializer.SerializeToFile(layout, Path.Combine(folder, "one.assay-samplelayout")));
            File.WriteAllText(Path.Combine(folder, "broken.assay-samplelayout"), "<UserLayoutType");
            File.WriteAllText(Path.Combine(folder, "other.xml"), "<x/>");

            var layouts = LayoutFileOperations.ImportUserLayouts(folder);

            Assert.Equal(Path.Combine(folder, "one.assay-samplelayout"), layouts.Single().Value);
            Assert.Equal(LayoutType.Rack, layouts.Single().Key.Type);
            Assert.Empty(LayoutFileOperations.ImportUserLayouts(Path.Combine(folder, "missing")));
        }

        [Fact]
        public void LayoutEditorPopulationCarriesThePlateAndItsDefaultLayout()
        {
            var layouts = new assayLayouts
            {
                Width = 12,
                Height = 8,
                EraseOnly = true,
                CalibratorIds = "3,4",
                Items = new object[] { new SimpleLayout { Value = "1,1,2,1" } },
                Rules = new LayoutRules[0],
            };

            var xml = layouts.GetConfigLayoutPopulation(isMultipleMode: true);

            var population = ModelSerializer.DeserializeString<LayoutEditorPopulation>(xml);
            Assert.Equal(12, population.Width);
            Assert.Equal(8, population.Height);
            Assert.Equal("1,1,2,1", population.Default);
            Assert.True(population.EraseOnly);
            Assert.True(population.IsMultiple);
            Assert.True(population.SelectCalibratorsPerContainer);
            Assert.Equal("Plate", population.ContainerName);
        }

        private static void WithRecentFilesIn(string dataHome, Action action)
        {
            // The list is kept in the user's local application data folder (XDG_DATA_HOME under Mono).
            var before = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            try
            {
                action();
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", before);
            }
        }

        /// <summary>The data root's folders as an admin data provider lists them (three of them here).</summary>
        private sealed class FolderList : IAdminDataProvider
        {
            public string DataRootFilePath { get; set; }
            public IEnumerable<string> PageNames => new[] { "Protocols" };
            public IEnumerable<string> FolderNames => new[] { "Protocols", "Measurements", "Results" };
            public string GetFolderShowFiles(string folderName) => folderName == "Results" ? "*.assay-results" : "*.assay-protocol";
            public string GetPreviewPath(string filePath) => filePath;
        }
    }
}
