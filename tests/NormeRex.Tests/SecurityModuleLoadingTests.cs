namespace NormeRex.Tests
{
    using System;
    using System.IO;
    using NormeRex.Desktop.Configuration;
    using NormeRex.Desktop.IO;
    using NormeRex.Desktop.Logging;
    using NormeRex.Desktop.Security;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.IO;
    using NormeRex.PlugIns.Logging;
    using NormeRex.PlugIns.Security;
    using NormeRex.Security.Common;
    using NormeRex.Security.Data.Helpers;
    using NormeRex.Security.Data.Interfaces;
    using NormeRex.Security.Data.Models;
    using NormeRex.Security.Files;
    using NormeRex.Security.SecurityManagement;
    using Xunit;

    /// <summary>
    /// The log modules SystemConfigurationWriter writes into MAD.config (their addresses from SecuritySettings,
    /// per logging method) are loaded by SecurityManagerFactory through PlugInFactory from the one library.
    /// The test writes the log keys as the writer does; the authentication module is SecurityManagerTests'.
    /// </summary>
    public class SecurityModuleLoadingTests : IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "NormeRexModuleLoading" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly DependencyContainer container = new DependencyContainer();
        private SecurityManager manager;

        public void Dispose()
        {
            manager?.Dispose();
            container.Dispose();
            Directory.Delete(folder, true);
        }

        [Theory]
        [InlineData("SQLite", "NormeRex.Security.Logs.SQLite.LogInLogSQLiteLogProvider", "NormeRex.Security.Logs.SQLite.AuditTrailSQLiteLogProvider")]
        [InlineData("Xml", "NormeRex.Security.LoginLog.SimpleXmlLogInLog", "NormeRex.Security.AuditTrail.SimplXmlAuditTrail")]
        public void LogModulesTheWriterNamesAreCreatedByTheSecurityManagerFactory(string methodName, string loginLogClass, string auditTrailClass)
        {
            var method = (LoggingMethod)Enum.Parse(typeof(LoggingMethod), methodName);
            container.RegisterSingleton<ILog, Log>();
            var log = container.Resolve<ILog>();
            var protectedFolder = ProtectedFolder.Create(new DiskFileSystem(log).GetFolder(folder));
            container.RegisterInstance(protectedFolder);
            var gateway = new ConfigurationFilesGateway(protectedFolder, log);
            container.RegisterInstance<IConfigurationFilesGateway>(gateway);
            container.RegisterSingleton<IPrimitiveStorage, RegistryStorage>();
            container.RegisterSingleton<IPlugInFactory, NormeRex.Factory.PlugInFactory>();
            container.RegisterInstance<IAuthenticationDialog>(new SilentDialog());

            var configuration = new configuration();
            configuration.CreateOrUpdate("AuthenticationAssembly", typeof(SecurityManagerTests).Assembly.GetName().Name);
            configuration.CreateOrUpdate("AuthenticationClass", typeof(SecurityManagerTests.UsersModule).FullName);
            configuration.CreateOrUpdate("AuthorisationAssembly", "NormeRex");
            configuration.CreateOrUpdate("AuthorisationClass", "NormeRex.Security.Authorisation.SimpleXmlAuthorisation");
            // As SystemConfigurationWriter.WriteLoggingModel writes them
            configuration.CreateOrUpdate("LogInLogAssembly", SecuritySettings.LoginLoggingPlugins[method].AssemblyName);
            configuration.CreateOrUpdate("LogInLogClass", SecuritySettings.LoginLoggingPlugins[method].ClassName);
            configuration.CreateOrUpdate("LogInLogXmlFilePath", Path.Combine(folder, SecuritySettings.GetDefaultLoginLogFileName(method)));
            configuration.CreateOrUpdate("LoginLogFileInitFrequency", "Month");
            configuration.CreateOrUpdate("AuditTrailAssembly", SecuritySettings.AuditLoggingPlugins[method].AssemblyName);
            configuration.CreateOrUpdate("AuditTrailClass", SecuritySettings.AuditLoggingPlugins[method].ClassName);
            configuration.CreateOrUpdate("AuditTrailXmlFilePath", Path.Combine(folder, "AuditTrail." + method));
            configuration.CreateOrUpdate("AuditTrailFileInitFrequency", "Month");
            gateway.WriteSystemConfiguration(configuration);
            gateway.WriteAuthorisationGroups(new AuthorisationGroups { Group = new AuthorisationGroupsGroup[0] });
            gateway.WriteAuthorisationDefinitions(new AuthorisationDefinitions { Definition = new AuthorisationDefinitionsDefinition[0] });
            gateway.WriteSignatureDefinitions(new ElectronicSignatureDefinitions());

            var context = new ApplicationContextFactory(new ApplicationConfiguration("Analysis"), () => true).Create();
            container.RegisterInstance(context);
            manager = container.Resolve<SecurityManagerFactory>().Create(context);

            Assert.Equal(loginLogClass, container.Resolve<ILogInLog>().GetType().FullName);
            Assert.Equal(auditTrailClass, container.Resolve<IAuditTrail>().GetType().FullName);
        }

        private sealed class SilentDialog : IAuthenticationDialog
        {
            public void DisplayError(string errorMessage, string title) { }
            public void DisplayError(string errorMessage) { }
            public void DisplayAuthenticationDialog(AuthenticationValidator validator, AuthenticationDialogConfig config) { }
            public bool IsDialogDisplayed => false;
            public void ShowCurrentAuthenticationDialog() { }
            public event EventHandler<AuthenticationResult> AuthenticationCompleted { add { } remove { } }
        }
    }
}
