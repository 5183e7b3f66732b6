namespace NormeRex.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using log4net;
    using log4net.Appender;
    using NormeRex.Desktop.Logging;
    using NormeRex.Desktop.Security;
    using NormeRex.Desktop.Security.ConfigurationSummary.ViewModels;
    using NormeRex.Desktop.Shared;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.IO;
    using Xunit;

    /// <summary>
    /// The jobs of two security programs beneath their screens: the Configuration Summary's content (its
    /// App's container: NormeRexDesktopContainer with RegisterSecurityTypes) and the Security Backup's
    /// export and archive (its DesktopContainer and ConfigurationBackupService, internal to its exe) with the registry
    /// settings (the security Registry) on a machine registry of the test's.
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
            var manager = Directory.CreateDirectory(Path.Combine(folder, "Manager")).FullName;
            File.WriteAllText(Path.Combine(manager, "Users.xml"), "<users/>");

            var backup = RegistryDomain.Run(Path.Combine(folder, "registry"), (SecurityBackup security) => security.CreateAndImport(manager));

            Assert.Equal(backup[1], Path.GetDirectoryName(backup[0]));
            Assert.Equal("<users/>", backup[2]);
            Assert.Contains(@"D:\Assays", backup[3]);
        }

        [Fact]
        public void RegistryKeepsTheReportProtectionPasswordEncryptedForANewRegistry()
        {
            const string password = "Pr0tect-ä";

            var stored = RegistryDomain.Run(Path.Combine(folder, "registry"), (SecuritySettings settings) => settings.StoreAndReadBack(password));

            Assert.Equal(password, stored.ReadBack);
            Assert.NotEmpty(stored.Bytes);
            Assert.DoesNotContain("Pr0tect", Encoding.UTF8.GetString(stored.Bytes));
            Assert.DoesNotContain("Pr0tect", Encoding.Unicode.GetString(stored.Bytes));
        }

        /// <summary>
        /// The Security Backup's container (its DesktopContainer) with the security Registry on the test's machine registry, and
        /// its service (ConfigurationBackupService), as its start resolves them.
        /// </summary>
        public class SecurityBackup : MarshalByRefObject
        {
            /// <summary>The archive's path, the Documents folder, and the imported Users.xml and Registry.config.</summary>
            public string[] CreateAndImport(string manager)
            {
                var backupProgram = Assembly.Load("NormeRex.Desktop.Security.Backup");
                using (var container = (IDisposable)Activator.CreateInstance(backupProgram.GetType("Launcher.DesktopContainer", true), true))
                {
                    var dependencies = (IDependencyContainer)container;
                    // The assay data folder as the Setup Wizard keeps it in the registry settings.
                    dependencies.Resolve<IRegistrySettings>().ProtectedDataFolder = @"D:\Assays";
                    // In place of the manager folder its impersonated provider gives (its account is looked up in
                    // Windows' account store, which does not load here).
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
                        using (var imported = dependencies.Resolve<IConfigurationBackup>().Import(backup))
                        {
                            return new[] { backup.Path, fileSystem.KnownFolders.Documents.Path,
                                File.ReadAllText(Path.Combine(imported.Path, "Users.xml")), File.ReadAllText(Path.Combine(imported.Path, "Registry.config")) };
                        }
                    }
                    finally
                    {
                        File.Delete(backup.Path);
                    }
                }
            }
        }

        /// <summary>The security Registry as RegisterSecurityTypes registers it, on the test's machine registry.</summary>
        public class SecuritySettings : MarshalByRefObject
        {
            /// <summary>Stores the password through one Registry; reads it through a new one and as its stored bytes.</summary>
            public (string ReadBack, byte[] Bytes) StoreAndReadBack(string password)
            {
                using (var first = (IDisposable)new NormeRexDesktopContainer().RegisterSecurityTypes())
                {
                    ((IDependencyContainer)first).Resolve<IRegistrySettings>().ExcelProtectionPassword = password;
                }
                using (var container = (IDisposable)new NormeRexDesktopContainer().RegisterSecurityTypes())
                {
                    var again = (IDependencyContainer)container;
                    return (again.Resolve<IRegistrySettings>().ExcelProtectionPassword,
                        again.Resolve<IPrimitiveStorage>().Machine.MAD.Security.GetBinary("ExcelProtectionPassword"));
                }
            }
        }
    }
}
