namespace NormeRex.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using NormeRex.Desktop.Logging;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Logging;
    using NormeRex.Security.Data.Interfaces;
    using NormeRex.Security.Data.Models;
    using Xunit;

    /// <summary> The security modules that the security configuration names by assembly and class. </summary>
    public class SecurityModulesTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "NormeRexSecurityModules" + Guid.NewGuid().ToString("N"));
        private readonly DependencyContainer container = new DependencyContainer();

        public SecurityModulesTests()
        {
            Directory.CreateDirectory(folder);
            container.RegisterSingleton<ILog, Log>();
        }

        public void Dispose()
        {
            container.Dispose();
            Directory.Delete(folder, true);
        }

        /// <summary> Loads a log module as the security manager factory does: by assembly and class name, with the container. </summary>
        private T LoadLog<T>(string className, string fileName) where T : class, ISecurityLog
        {
            var log = PlugInFactory.CreatePlugIn<T>("NormeRex", className, container);
            log.Initialise(Path.Combine(folder, fileName), LogFileInitFrequency.Month);
            return log;
        }

        [Fact]
        public void LoginLogInSQLiteIsWrittenAndReadBack()
        {
            const string provider = "NormeRex.Security.Logs.SQLite.LogInLogSQLiteLogProvider";
            using (var log = LoadLog<ILogInLog>(provider, "LoginLog.logdb"))
            {
                log.LogLogInAttempt("anna", "u1", true, "");
                log.LogLogInAttempt("bert", "u2", false, "wrong <password>");
                log.LogUserLockedOut("bert", "u2", "3 failed attempts");
            }

            using (var log = LoadLog<ILogInLog>(provider, "LoginLog.logdb"))
            {
                var records = log.EnumerateRecords(r => r.UserId == "u2");
                Assert.Equal(2, records.Count);
                Assert.Equal("Date/Time,User Name,User ID,Type,Success,Description", records.Header.ToCSV());
                Assert.EndsWith(",bert,u2,LogIn,False,wrong <password>", records[0].ToCSV());
                Assert.EndsWith(",bert,u2,AccountLockedOut,False,3 failed attempts", records[1].ToCSV());

                var export = Path.Combine(folder, "login.xml");
                log.ExportLogAsXml(export);
                var operations = XDocument.Load(export).Root.Elements("Operation").ToArray();
                Assert.Equal(new[] { "anna", "bert", "bert" }, operations.Select(o => (string)o.Attribute("UserName")));
                Assert.Equal("wrong <password>", (string)operations[1].Attribute("Description"));

                log.DeleteRecords(r => r.UserName == "bert");
                Assert.Equal("anna", log.EnumerateRecords(r => true).Single().UserName);
            }
        }

        [Fact]
        public void AuditTrailEntryInSQLiteIsWrittenAndReadBack()
        {
            using (var trail = LoadLog<IAuditTrail>("NormeRex.Security.Logs.SQLite.AuditTrailSQLiteLogProvider", "AuditTrail.logdb"))
            {
                trail.AddEntry("anna", "u1", "UserChanged", "<User Name=\"bert\" Locked=\"true\" />");

                var entry = trail.EnumerateRecords(r => true).Single();
                Assert.Equal("anna", entry.UserName);
                Assert.Equal(DateTime.Today, entry.Date);

                var export = Path.Combine(folder, "audit.xml");
                trail.ExportLogAsXml(export);
                var exported = XDocument.Load(export).Root.Element("Entry");
                Assert.Equal("UserChanged", (string)exported.Attribute("Type"));
                Assert.Equal("<User Name=\"bert\" Locked=\"true\" />", exported.Value);

                trail.DeleteAll();
                Assert.Empty(trail.EnumerateRecords(r => true));
            }
        }

        [Fact]
        public void LogRefusesEntriesBeforeInitialisationAndUnknownClasses()
        {
            var log = PlugInFactory.CreatePlugIn<IAuditTrail>("NormeRex", "NormeRex.Security.Logs.SQLite.AuditTrailSQLiteLogProvider", container);
            Assert.Throws<InvalidOperationException>(() => log.AddEntry("anna", "u1", "t", "x"));
            Assert.Throws<ArgumentException>(() => PlugInFactory.CreatePlugIn<IAuditTrail>("NormeRex", "NormeRex.Security.Logs.SQLite.NoSuchLog", container));
        }
    }
}
