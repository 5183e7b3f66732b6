namespace NormeRex.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using log4net;
    using log4net.Appender;
    using NormeRex.Desktop.Logging;
    using NormeRex.Desktop.Security;
    using NormeRex.Desktop.Security.ConfigurationSummary.ViewModels;
    using NormeRex.Desktop.Shared;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.IO;
    using Xunit;

    /// <summary>
    /// The jobs of two security programs beneath their screens: the Configuration Summary's content (158, its
    /// App's container: 048's NormeRexDesktopContainer with 020's RegisterSecurityTypes) and the Security Backup's
    /// export and archive (168, its DesktopContainer and ConfigurationBackupService, internal to its exe). The product's
    /// registry settings (073's Registry) cannot be made here (README), so the configuration and the registry settings
    /// they are built from stand in.
    /// </summary>
    [Collection("log4net")]
    public class SecurityProgramsStartTests : IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "NormeRexSecurityPrograms" + Guid.NewGuid().ToString("N"))).FullName;

        public SecurityProgramsStartTests()
        {
            var repository = LogManager.GetRepository(typeof(Log).Assembly);
            if (!repository.Configured)
                log4net.Config.BasicConfigurator.Configure(repository, new MemoryAppender());
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ConfigurationSummaryListsTheSectionsOfTheWindowsLogIn()
        {
            using (var container = (IDisposable)new NormeRexDesktopContainer().RegisterSecurityTypes())
            {
                var configuration = new SecurityConfiguration { Enable = true };
                configuration.Authentication.Method = AuthenticationMethod.Windows;
                configuration.Authentication.Context = AuthenticationContext.Domain;
                configuration.Authentication.DomainName = "LAB";
                configuration.DataFolder.Path = @"D:\Assays";
                configuration.DataFolder.IsProtected = true;
                ((IDependencyContainer)container).RegisterInstance(configuration);

                // As the App shows the summary window once the licence checks have passed.
                var summary = ((IDependencyContainer)container).Resolve<ConfigurationSummaryMainViewModel>().ConfigurationSummary;

                Assert.Equal(new[] { "Enhanced Security", "Authentication", "Assay Data Folder", "Approved Import Folder", "Data Certification", "Word/Excel Report Protection", "Electronic Signatures" },
                    summary.Where(l => l.IsHeader).Select(l => l.Key));
                Assert.Equal("No", summary.Single(l => l.Key == "        • Local Machine Users:").Value);
                Assert.Equal("LAB", summary.Single(l => l.Key == "        • Domain Users:").Value);
                Assert.Equal("Yes", summary.Single(l => l.Key == "    • Secure File Protection:").Value);
                Assert.DoesNotContain(summary, l => l.Key == "Autologin Account");
            }
        }

        [Fact]
        public void ConfigurationSummaryOfDisabledSecurityShowsOnlyThatItIsOff()
        {
            var configuration = new SecurityConfiguration { Enable = false };

            var summary = new ConfigurationSummaryMainViewModel(configuration).ConfigurationSummary;

            Assert.Equal(new[] { ("Enhanced Security", (string)null), ("    • Enabled:", "No") }, summary.Select(l => (l.Key, l.Value)));
        }

        [Fact]
        public void SecurityBackupArchivesTheManagerFolderWithTheRegistrySettings()
        {
            var backupProgram = Assembly.Load("NormeRex.Desktop.Security.Backup");
            var manager = Directory.CreateDirectory(Path.Combine(folder, "Manager")).FullName;
            File.WriteAllText(Path.Combine(manager, "Users.xml"), "<users/>");
            using (var container = (IDisposable)Activator.CreateInstance(backupProgram.GetType("Launcher.DesktopContainer", true), true))
            {
                var dependencies = (IDependencyContainer)container;
                // In place of 073's Registry and of the manager folder its impersonated provider gives.
                dependencies.RegisterInstance((IRegistrySettings)new RegistryStandIn().GetTransparentProxy());
                var fileSystem = dependencies.Resolve<IFileSystem>();
                dependencies.RegisterInstance(ProtectedFolder.Create(fileSystem.GetFolder(manager)));
                var service = typeof(IDependencyContainer).GetMethods()
                    .Single(m => m.Name == nameof(IDependencyContainer.Resolve) && m.GetParameters().Length == 0)
                    .MakeGenericMethod(backupProgram.GetType("Launcher.ConfigurationBackupService", true))
                    .Invoke(container, null);

                // What Run does before it reports the file (its reports are WPF message boxes, which cannot load here).
                var backup = (IFile)service.GetType().GetMethod("CreateAndCompressExport", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, null);
                try
                {
                    Assert.True(backup.Exists());
                    Assert.Equal(fileSystem.KnownFolders.Documents.Path, Path.GetDirectoryName(backup.Path));
                    using (var imported = dependencies.Resolve<IConfigurationBackup>().Import(backup))
                    {
                        Assert.Equal("<users/>", File.ReadAllText(Path.Combine(imported.Path, "Users.xml")));
                        Assert.True(File.Exists(Path.Combine(imported.Path, "Registry.config")));
                    }
                }
                finally
                {
                    File.Delete(backup.Path);
                }
            }
        }

        /// <summary>Registry settings with nothing set (no backup password: the archive's fallback key).</summary>
        private class RegistryStandIn : RealProxy
        {
            public RegistryStandIn() : base(typeof(IRegistrySettings))
            {
            }

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                var type = ((MethodInfo)call.MethodBase).ReturnType;
                var result = type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
                return new ReturnMessage(result, call.Args, call.ArgCount, call.LogicalCallContext, call);
            }
        }
    }
}
