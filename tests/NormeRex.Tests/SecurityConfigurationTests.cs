namespace NormeRex.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using NormeRex.Desktop.IO;
    using NormeRex.Desktop.Logging;
    using NormeRex.Desktop.Security;
    using NormeRex.PlugIns.IO;
    using NormeRex.Security.Data.Models;
    using NormeRex.Security.Files;
    using Xunit;

    /// <summary>
    /// The security logs carried by the security configuration: written into the security manager's folder and read
    /// back into an export through NormeRex.Security.Files' LogsAccess, by the storage the configuration's Logs name.
    /// </summary>
    public class SecurityConfigurationTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "NormeRexSecurityConfiguration" + Guid.NewGuid().ToString("N"));
        private readonly Log log = new Log();
        private readonly LogsAccess access;

        public SecurityConfigurationTests()
        {
            Directory.CreateDirectory(folder);
            access = new LogsAccess(ProtectedFolder.Create(new DiskFileSystem(log).GetFolder(folder)), log);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private static LoginLogOperation Operation(DateTime time, LoginLogOperationType type, bool success) =>
            new LoginLogOperation { Date = time.Date, Time = time, UserId = "S-1-5-21-7", UserName = "anna", Type = type, Success = success, Description = type.ToString() };

        [Fact]
        public void LoginLogOfTheConfigurationIsWrittenToSQLiteAndExportedInTimeOrder()
        {
            var configuration = new SecurityConfiguration();
            configuration.Logs.Method = LoggingMethod.SQLite;
            var start = new DateTime(2024, 3, 5, 9, 0, 0);
            configuration.Logs.LoginLog = new LoginLog
            {
                Operation = new[] { Operation(start.AddMinutes(5), LoginLogOperationType.LogOut, true), Operation(start, LoginLogOperationType.LogIn, false) }
            };
            Assert.True(configuration.Logs.HasLoginLogs());
            Assert.False(configuration.Logs.HasAuditTrail());

            // As ConfigurationFilesWriter writes the logs, then LogExportReader reads them into an export
            access.GetWriter(configuration.Logs.Method).WriteLoginLogs(configuration.Logs.LoginLog, configuration.Logs.GetLoginLogMaterFileName());
            var exported = access.GetReader(configuration.Logs.Method).ExportLoginLogs(configuration.Logs.GetLoginLogMaterFileName());

            Assert.True(File.Exists(Path.Combine(folder, "LoginLog.logdb")));
            Assert.Equal(new[] { LoginLogOperationType.LogIn, LoginLogOperationType.LogOut }, exported.Operation.Select(o => o.Type).ToArray());
            Assert.Equal(new[] { false, true }, exported.Operation.Select(o => o.Success).ToArray());
            Assert.Equal(start.AddMinutes(5), exported.Operation[1].Time);
            Assert.Equal("anna", exported.Operation[0].UserName);

            // A log that was never written exports no records, and a deleted one is gone with its journal files
            Assert.Null(access.GetReader(LoggingMethod.SQLite).ExportAuditTrail(configuration.Logs.GetAuditTrailMaterFileName()).Entry);
            access.GetWriter(LoggingMethod.SQLite).DeleteLoginLog(configuration.Logs.GetLoginLogMaterFileName());
            Assert.Empty(Directory.GetFiles(folder, "LoginLog.logdb*"));
        }

        [Fact]
        public void AuditTrailIsKeptInTheCustomXmlMasterFileTheConfigurationNames()
        {
            var configuration = new SecurityConfiguration();
            configuration.Logs.CustomAuditTrailMasterFileName = "Trail.xml";
            var time = new DateTime(2024, 3, 5, 10, 30, 0);
            configuration.Logs.AuditTrail = new AuditTrail
            {
                Entry = new[] { new AuditTrailEntry { Date = time.Date, Time = time, UserId = "7", UserName = "anna", Type = "Protocol", Value = "Saved plate 1" } }
            };

            Assert.Equal(LoggingMethod.Xml, configuration.Logs.Method);
            Assert.Equal("Trail.xml", configuration.Logs.GetAuditTrailMaterFileName());
            Assert.Equal("LoginLogMasterFile.xml", configuration.Logs.GetLoginLogMaterFileName());
            access.GetWriter(configuration.Logs.Method).WriteAuditTrail(configuration.Logs.AuditTrail, configuration.Logs.GetAuditTrailMaterFileName());
            var exported = access.GetReader(configuration.Logs.Method).ExportAuditTrail(configuration.Logs.GetAuditTrailMaterFileName());

            var entry = Assert.Single(exported.Entry);
            Assert.Equal("Saved plate 1", entry.Value);
            Assert.Equal("Protocol", entry.Type);
        }

        [Fact]
        public void AnUnknownLoggingMethodIsRefused()
        {
            Assert.Throws<NotSupportedException>(() => access.GetReader(LoggingMethod.None));
        }
    }
}
