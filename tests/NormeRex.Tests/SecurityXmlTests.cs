namespace NormeRex.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using NormeRex.Desktop.Logging;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.IO;
    using NormeRex.PlugIns.Logging;
    using Auth = NormeRex.PlugIns.Interfaces.Security;
    using NormeRex.Security.Data.Interfaces;
    using NormeRex.Security.Data.Models;
    using NormeRex.Security.Logs;
    using Xunit;

    /// <summary> The XML security modules, loaded by assembly and class name as the security configuration names them. </summary>
    public class SecurityXmlTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "NormeRexSecurityXml" + Guid.NewGuid().ToString("N"));
        private readonly DependencyContainer container = new DependencyContainer();

        public SecurityXmlTests()
        {
            Directory.CreateDirectory(folder);
            container.RegisterSingleton<ILog, Log>();
            container.RegisterSingleton<IPlugInFactory, NormeRex.Factory.PlugInFactory>();
            // The XML logs write through the protected folder; the direct one of NormeRex.PlugIns.IO (no impersonation)
            container.RegisterInstance<IProtectedFolder>(ProtectedFolder.Create(null));
            container.RegisterInstance<IConfigurationFilesGateway>(new FilesGateway(folder));
        }

        public void Dispose()
        {
            container.Dispose();
            Directory.Delete(folder, true);
        }

        private class FilesGateway : IConfigurationFilesGateway
        {
            public FilesGateway(string folderPath) { FolderPath = folderPath; }
            public string FolderPath { get; }
            public configuration ReadSystemConfiguration() => null;
            public Users ReadUsersConfiguration() => null;
            public configuration ReadRegistryConfiguration() => null;
            public AuthorisationGroups ReadAuthorisationGroups() => null;
            public AuthorisationDefinitions ReadAuthorisationDefinitions() => null;
            public ElectronicSignatureDefinitions ReadSignatureDefinitions() => null;
            public void WriteSystemConfiguration(configuration configuration) { }
            public void WriteUsersConfiguration(Users users) { }
            public void WriteRegistryConfiguration(configuration configuration) { }
            public void WriteAuthorisationGroups(AuthorisationGroups groups) { }
            public void WriteAuthorisationDefinitions(AuthorisationDefinitions definitions) { }
            public void WriteSignatureDefinitions(ElectronicSignatureDefinitions definitions) { }
        }

        /// <summary> As SecurityManagerFactory loads the audit trail: the plug-in factory from the container, then Initialise. </summary>
        private IAuditTrail LoadAuditTrail()
        {
            var trail = container.Resolve<IPlugInFactory>().CreatePlugIn<IAuditTrail>("NormeRex", "NormeRex.Security.AuditTrail.SimplXmlAuditTrail", container);
            // A relative path is taken from the configuration folder
            trail.Initialise("AuditTrail.xml", LogFileInitFrequency.Month);
            return trail;
        }

        [Fact]
        public void AuditTrailEntryInXmlIsWrittenAndReadBack()
        {
            using (var trail = LoadAuditTrail())
            {
                trail.AddEntry("anna", "u1", "UserChanged", "<User Name=\"bert\" Locked=\"true\" />");
                trail.AddEntry("bert", "u2", "LogIn", "ok");
            }

            using (var trail = LoadAuditTrail())
            {
                var entries = trail.EnumerateRecords(r => r.UserName == "anna");
                var entry = (AuditTrailEntry)entries.Single();
                Assert.Equal("u1", entry.UserId);
                Assert.Equal(DateTime.Today, entry.Date);
                Assert.Equal("<User Name=\"bert\" Locked=\"true\" />", entry.Value);
                Assert.EndsWith(",anna,u1,UserChanged,<User Name=\"bert\" Locked=\"true\" />", entries[0].ToCSV());

                var export = Path.Combine(folder, "audit-export.xml");
                trail.ExportLogAsXml(export);
                Assert.Equal(new[] { "anna", "bert" }, XDocument.Load(export).Root.Elements("Entry").Select(e => (string)e.Attribute("UserName")));

                trail.DeleteRecords(r => r.UserName == "anna");
                Assert.Equal("bert", trail.EnumerateRecords(r => true).Single().UserName);
            }
        }

        [Fact]
        public void AuditTrailRefusesNamelessEntriesAndAChangedLogFile()
        {
            using (var trail = LoadAuditTrail())
            {
                Assert.Throws<ArgumentException>(() => trail.AddEntry("", "u1", "t", "x"));
                trail.AddEntry("anna", "u1", "t", "x");

                var logFile = Directory.GetFiles(folder, "*.audit").Single();
                File.WriteAllText(logFile, File.ReadAllText(logFile).Replace("anna", "eve"), System.Text.Encoding.Unicode);
                Assert.Throws<InconsistentLogConfigurationException>(() => trail.EnumerateRecords(r => true));
            }
        }
        private const string UsersFile =
            "<Users>" +
            "<User UserName='anna' Password='secret' Enabled='true' Group='g1' Level='User' />" +
            "<User UserName='bert' Password='secret' Enabled='false' Group='g1' Level='User' />" +
            "<User UserName='carl' Password='secret' Enabled='true' Locked='true' Group='g1' Level='User' />" +
            "</Users>";

        /// <summary> XmlAuthenticationLibrary's XML module, created by assembly and class name as the security configuration's AuthenticationAssembly/AuthenticationClass name it. </summary>
        [Fact]
        public void XmlAuthenticationAcceptsTheRightPasswordOnly()
        {
            var config = Path.Combine(folder, "Users.xml");
            File.WriteAllText(config, UsersFile);
            var module = container.Resolve<IPlugInFactory>().CreatePlugIn<Auth.IAuthentication>("NormeRex", "XmlAuthenticationLibrary.SimpleXmlAuthentication");
            var users = (Auth.IUserManagement)module;
            users.Initialise(config, false);
            Auth.UserLogInFailedEventArgs failed = null;
            users.UserLogInFailed += (s, e) => failed = e;

            Assert.True(module.LogIn("Anna", "secret", false));
            Assert.Equal("anna", module.LoggedInUser);
            module.LogOut();
            Assert.Null(module.LoggedInUser);

            Assert.False(module.LogIn("anna", "wrong", false));
            Assert.Equal("anna", failed.UserName);
            Assert.False(module.LogIn("bert", "secret", false));
            Assert.False(module.LogIn("carl", "secret", false));
            Assert.True(failed.IsLockedOut);
            Assert.False(module.LogIn(true, false));
            Assert.Null(module.LoggedInUser);
        }
    }
}
