namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using NormeRex.Common.Desktop.Saam;
    using NormeRex.Data;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.Licensing;
    using NormeRex.Desktop.Licensing.Common;
    using NormeRex.Desktop.Shared;
    using NormeRex.ImportMethods;
    using NormeRex.PlugIns.ImportMethod;
    using NormeRex.PlugIns.Interfaces.Desktop;
    using Unity;
    using Xunit;
    using SaamSettings = NormeRex.PlugIns.Interfaces.Desktop.SaamSettings;

    /// <summary>
    /// The older desktop services of NormeRex.Desktop.Shared: the static security facade (EnhancedSecurity) whose client
    /// is built under the licence's Enhanced Security feature (the licence library's stand-in refuses it), the licence
    /// view model's support notice, and the macros manager's macros and results naming. No security client can be made
    /// here (its interface names WPF types), so the macros are read as their descriptions, which need none.
    /// </summary>
    public class EnhancedSecurityTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "EnhancedSecurityTests", Guid.NewGuid().ToString());
        private readonly Guid applicationId = Guid.NewGuid();

        public EnhancedSecurityTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            MacrosManager.InitDependencyContainer(null);
            Directory.Delete(folder, true);
            var licensing = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "NormeRex", "Licensing",
                applicationId.ToString());
            if (Directory.Exists(licensing)) Directory.Delete(licensing, true);
        }

        [Fact]
        public void TheSecurityClientIsBuiltWithoutTheLicencesEnhancedSecurityFeature()
        {
            MADLicense.InjectAlternativeBuilder(() => ClientLicensingManagement.GetLicensingForApplication(
                new ClientLicensingConfiguration(applicationId.ToString(), "NormeRex Desktop", new[] { "Enhanced Security" })
                {
                    CurrentUserRunOnly = true,
                    DisableInternetAccess = true,
                    IsSubscriptionActivationAllowed = false
                }));
            bool? licensed = null;
            EnhancedSecurity.InjectBuilder(hasFeature =>
            {
                licensed = hasFeature;
                return null;
            });

            // The provider is told the licence lacks the feature; giving no client, there is no facade either.
            Assert.Throws<ArgumentNullException>(() => EnhancedSecurity.Client);
            Assert.False(licensed);
        }

        [Fact]
        public void TheSupportEndingNoticeCountsTheDaysLeftAndIsReplacedEachTime()
        {
            var host = new NoticeHost();
            SaamProvider.BindSaamHost(host);
            try
            {
                LicenseManagementViewModel.UpdateLicenseExpirationMessage(new LicenseDetails { IsValid = true, SupportEndDate = DateTime.Now.AddDays(2.3) });
                LicenseManagementViewModel.UpdateLicenseExpirationMessage(new LicenseDetails { IsValid = true, SupportEndDate = DateTime.Now.AddDays(-1) });
                LicenseManagementViewModel.UpdateLicenseExpirationMessage(new LicenseDetails { IsValid = false, SupportEndDate = DateTime.Now.AddDays(2) });
                LicenseManagementViewModel.UpdateLicenseExpirationMessage(new LicenseDetails { IsValid = true, SupportEndDate = DateTime.Now.AddDays(45) });
            }
            finally
            {
                SaamProvider.UnBindSaamHost(host);
            }

            // Each call first removes the earlier notice; only a valid licence within 30 days of its support end shows one.
            Assert.Equal(4, host.Removed.Count(name => name == SaamProvider.LicenseSupportExpirationCommand));
            Assert.Equal(2, host.Shown.Count);
            Assert.All(host.Shown, notice => Assert.Equal(SaamProvider.LicenseSupportEndingSoon.Id, notice.Id));
            Assert.StartsWith("Your product support package expires in 3 day(s).", host.Shown[0].Message);
            Assert.StartsWith("Your product support package has expired.", host.Shown[1].Message);
        }

        [Fact]
        public void TheResultsAreNamedByTheProtocolsResultsNamingFile()
        {
            var other = Path.Combine(folder, "Other.filepath.xml");
            var naming = Path.Combine(folder, "resultsnaming.FILEPATH.xml");
            ModelSerializer.SerializeToFile(new FilePath { Folder = @"C:\Other", FileName = "Other" }, other);
            ModelSerializer.SerializeToFile(new FilePath { Folder = "<MyResultsFolder>Plates", FileName = "<ProtocolName> <CurrentDateShort>" }, naming);
            var exports = new PackageExports();
            Use(new AdminData(), exports);

            exports.FilePathConfigs = new[] { other, naming };
            var config = MacrosManager.GetOrCreateResultsNamingConfig();
            Assert.Equal("<MyResultsFolder>Plates", config.Folder);
            Assert.Equal("<ProtocolName> <CurrentDateShort>", config.FileName);

            // Without a results naming file the results go to the results folder under the protocol's name.
            exports.FilePathConfigs = new[] { other };
            config = MacrosManager.GetOrCreateResultsNamingConfig();
            Assert.Equal("<MyResultsFolder>", config.Folder);
            Assert.Equal("<ProtocolName>", config.FileName);
        }

        [Fact]
        public void TheFolderMacrosEndWithOneBackslash()
        {
            Use(new AdminData { ResultsFolderPath = @"C:\Data\Results", ReportsFolderPath = @"C:\Data\Reports\" }, new PackageExports());

            Assert.Equal(new KeyValuePair<string, string>("<MyResultsFolder>", @"C:\Data\Results\"), MacrosManager.GetResultsFolderPathMacro());
            Assert.Equal(new KeyValuePair<string, string>("<MyReportsFolder>", @"C:\Data\Reports\"), MacrosManager.GetReportsFolderPathMacro());
        }

        [Fact]
        public void OfTheMetaDataOnlyTheFirstDataFileNameBecomesAMacro()
        {
            Use(new AdminData(), new PackageExports(), new MetaData("Measured file", "DataFilename", "plate1.csv"),
                new MetaData("Operator", "Operator", "Anna"), new MetaData("Second file", "DataFilename", "plate2.csv"));

            var macros = MacrosManager.GetExportMacrosCollection(getDescriptions: true);

            Assert.Equal("Measured file", macros["<DataFilename>"]);
            Assert.False(macros.ContainsKey("<Operator>"));
            Assert.Equal(new[] { "<CurrentDateShort>", "<CurrentDateLong>", "<CurrentTime>", "<CurrentUser>", "<CurrentUserFullName>", "<ProtocolName>", "<DataFilename>" },
                macros.Keys);
        }

        private static void Use(IAdminData adminData, IAssayPackageExports exports, params MetaData[] metaData)
        {
            var container = new UnityContainer();
            container.RegisterInstance(adminData);
            container.RegisterInstance(exports);
            container.RegisterInstance<IDynamicMacroProvider>(new MacroProvider(metaData));
            MacrosManager.InitDependencyContainer(container);
        }

        private sealed class NoticeHost : ISaamHostControl
        {
            public List<SaamSettings> Shown { get; } = new List<SaamSettings>();
            public List<string> Removed { get; } = new List<string>();

            public void EnqueueAddSaam(SaamSettings saam) => Shown.Add(saam);
            public void RemoveById(Guid saamId) => throw new NotSupportedException();
            public void RemoveByCommandName(string commandName) => Removed.Add(commandName);
        }

        private sealed class AdminData : IAdminData
        {
            public string ReportsFolderPath { get; set; }
            public string ResultsFolderPath { get; set; }
        }

        private sealed class MacroProvider : IDynamicMacroProvider
        {
            private readonly MetaData[] metaData;

            public MacroProvider(MetaData[] metaData)
            {
                this.metaData = metaData;
            }

            public IEnumerable<MetaData> GetMetaData() => metaData;
        }

        private sealed class PackageExports : IAssayPackageExports
        {
            public string[] FilePathConfigs { get; set; } = new string[0];

            public string GetProtocolFileNameBase() => "Elisa";
            public string GetProtocolFileName() => @"C:\Data\Protocols\Elisa.assay";
            public string GetResultsFileNameBase() => "Elisa 1";
            public string GetResultsFileName() => @"C:\Data\Results\Elisa 1.assay-results";
            public string GetNormeRexDesktopVersion() => "1.0";
            public string GetNextCalculatedVersionNumber() => "2";
            public IEnumerable<string> GetFilePathConfigPaths() => FilePathConfigs;
            public IEnumerable<string> GetResultsExportConfigPaths() => new string[0];
            public string GetProtocolName() => "Elisa";
            public string MainResultsFilename => "Elisa 1";
            public string MainResultsPath => @"C:\Data\Results\Elisa 1.assay-results";
        }
    }
}
