namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.ServiceModel;
    using System.ServiceModel.Configuration;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using log4net;
    using log4net.Appender;
    using NormeRex.Desktop.Logging;
    using NormeRex.Desktop.Security;
    using NormeRex.Desktop.Security.ConfigurationSummary.ViewModels;
    using NormeRex.Desktop.Shared;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.IO;
    using NormeRex.PlugIns.Security;
    using NormeRex.Security.Data.Interfaces;
    using NormeRex.Security.SecurityManagement;
    using Xunit;

    /// <summary>
    /// The security programs' configuration: Security Management's container (as its start builds it), the
    /// Configuration Summary's window and the authentication sync service's configuration and its clients',
    /// as the build lays the programs out. The context menu's client (SecurityManagerClient) does not load
    /// under Mono (its interface's members name WPF's Window), so it is not made here.
    /// </summary>
    [Collection("log4net")]
    public class SecurityProgramsConfigTests : IDisposable
    {
        private const string ServiceAddress = "net.tcp://localhost:8735/NormeRex/Security/SyncService/AuthenticationService";

        private const string ControlAddress = "net.tcp://localhost:8736/NormeRex/Security/SyncService/AuthenticationControl";

        private static readonly string[] ProgramsThatLogIn =
        {
            "NormeRex.Desktop.Analysis", "NormeRex.Desktop.Analysis.Launcher", "NormeRex.Desktop.Explorer",
            "NormeRex.Desktop.LayoutEditor.Client", "NormeRex.Desktop.Nivo.Launcher", "NormeRex.Desktop.QuickProtocolEditor",
            "NormeRex.Desktop.Security.AuthenticationController", "NormeRex.Desktop.Security.ContextMenu",
            "NormeRex.Desktop.Security.Management",
        };

        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "NormeRexSecurityConfig" + Guid.NewGuid().ToString("N"))).FullName;

        public SecurityProgramsConfigTests()
        {
            var repository = LogManager.GetRepository(typeof(Log).Assembly);
            if (!repository.Configured)
                log4net.Config.BasicConfigurator.Configure(repository, new MemoryAppender());
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private static DirectoryInfo TestFolder => new DirectoryInfo(Path.GetDirectoryName(new Uri(typeof(SecurityProgramsConfigTests).Assembly.CodeBase).LocalPath));

        private static string Root => TestFolder.Parent.Parent.Parent.Parent.Parent.FullName;

        /// <summary>The built program's folder (apps/&lt;Program&gt;/bin/&lt;Configuration&gt;/net48).</summary>
        private static string ProgramFolder(string program) => Path.Combine(Root, "apps", program, "bin", TestFolder.Parent.Name, TestFolder.Name);

        /// <summary>The program's configuration file beside its exe, as WCF and the app settings read it.</summary>
        private static System.Configuration.Configuration ProgramConfiguration(string program)
        {
            var exe = Path.Combine(ProgramFolder(program), program + ".exe");
            Assert.True(File.Exists(exe + ".config"), exe + ".config is not built");
            return ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = exe + ".config" }, ConfigurationUserLevel.None);
        }

        [Fact]
        public void SecurityManagementContainerGivesTheStoredConfigurationAndTheConsole()
        {
            var started = RegistryDomain.Run(Path.Combine(folder, "registry"), (ManagementContainer management) => management.Start(folder));

            // The stored configuration is enabled; the console itself is a WPF window's host (its fields name WPF
            // types): registered, not made here.
            Assert.Equal(new[] { true, true, true }, started);
        }

        /// <summary>
        /// Security Management's container as its start builds it (its Program's static constructor; the program itself
        /// names WPF types), with the security Registry on the test's machine registry.
        /// </summary>
        public class ManagementContainer : MarshalByRefObject
        {
            /// <summary>Whether the configuration is enabled, the console registered and the manager factory made.</summary>
            public bool[] Start(string folder)
            {
                using (var container = (IDisposable)new NormeRexDesktopContainer().RegisterSecurityTypes())
                {
                    var services = (IDependencyContainer)container;
                    services.RegisterInstance(ApplicationConfiguration.CreateManagement("NormeRex Desktop Security Management"));
                    // Enhanced security switched on as the Setup Wizard stores it; the manager folder in the test's.
                    services.Resolve<IRegistrySettings>().IsEnabled = true;
                    services.RegisterInstance<IConfigurationLocation>(new ManagerLocation(new Desktop.IO.DiskFileSystem(new Log()).GetFolder(folder)));
                    // Windows' account store (directory services) does not load here: no account is found.
                    services.RegisterInstance(AnswerFakes.Fake<IWindowsAccounts>());

                    return new[] { services.Resolve<SecurityConfiguration>().Enable, services.IsRegistered<IUserManagementConsole>(), services.Resolve<SecurityManagerFactory>() != null };
                }
            }
        }

        [Fact]
        public void ConfigurationSummaryWindowBindsOnlyTheMembersOfItsViewModelAndLines()
        {
            var xaml = File.ReadAllText(Path.Combine(Root, "src", "NormeRex", "Desktop", "Security", "ConfigurationSummary", "ConfigurationSummaryWindow.xaml"));
            var bound = Regex.Matches(xaml, @"\{Binding (\w+)").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            var members = typeof(ConfigurationSummaryMainViewModel).GetProperties().Concat(typeof(SummaryLine).GetProperties()).Select(p => p.Name).ToList();

            Assert.Equal(new[] { "ConfigurationSummary", "IsHeader", "Key", "Value" }, bound.Distinct().OrderBy(n => n));
            Assert.All(bound, name => Assert.Contains(name, members));
            Assert.Contains("Click=\"ButtonBase_OnClick\"", xaml);
        }

        [Fact]
        public void EachProgramThatLogsInNamesTheSyncServiceClientEndpointsOfBothContracts()
        {
            foreach (var program in ProgramsThatLogIn)
            {
                var client = ServiceModelSectionGroup.GetSectionGroup(ProgramConfiguration(program)).Client;
                var endpoints = client.Endpoints.Cast<ChannelEndpointElement>().ToDictionary(e => e.Contract);

                Assert.Equal(ServiceAddress, endpoints[typeof(IAuthenticationService).FullName].Address.ToString());
                Assert.Equal(ControlAddress, endpoints[typeof(IAuthenticationControl).FullName].Address.ToString());
                Assert.All(endpoints.Values, e => Assert.Equal("netTcpBinding", e.Binding));
            }
        }

        [Fact]
        public void SyncServiceHostsBothContractsWithTheirCallbacksAndStartsTheBuiltController()
        {
            var configuration = ProgramConfiguration("NormeRex.Security.SyncService");
            var service = ServiceModelSectionGroup.GetSectionGroup(configuration).Services.Services
                .Cast<ServiceElement>().Single(s => s.Name == "NormeRex.Security.SyncService.AuthenticationService");
            var endpoints = service.Endpoints.Cast<ServiceEndpointElement>().ToDictionary(e => e.Contract);

            Assert.Equal(ServiceAddress, endpoints[typeof(IAuthenticationService).FullName].Address.ToString());
            Assert.Equal(ControlAddress, endpoints[typeof(IAuthenticationControl).FullName].Address.ToString());
            // A TCP binding carries the contracts' callbacks (duplex).
            Assert.All(endpoints.Values, e => Assert.Equal("netTcpBinding", e.Binding));

            // IdentityHandle takes a relative controller path from the library's folder.
            var controller = configuration.AppSettings.Settings["AuthenticationControllerAssemblyName"].Value;
            var library = Path.Combine(ProgramFolder("NormeRex.Security.SyncService"), "NormeRex.dll");
            Assert.True(File.Exists(library));
            Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(library), controller)), controller + " is not beside the service");
            Assert.Equal("NormeRex.Desktop.Security.AuthenticationController", AssemblyName.GetAssemblyName(Path.Combine(Path.GetDirectoryName(library), controller)).Name);
        }

        [Fact]
        public void SyncServiceAnswersAProgramOnTheEndpointsTheirConfigurationsName()
        {
            var serviceFolder = ProgramFolder("NormeRex.Security.SyncService");
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(serviceFolder, "NormeRex.Security.SyncService.exe") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = folder,
            };
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(folder, "registry");
            var client = ServiceModelSectionGroup.GetSectionGroup(ProgramConfiguration("NormeRex.Desktop.Security.ContextMenu")).Client.Endpoints
                .Cast<ChannelEndpointElement>().Single(e => e.Contract == typeof(IAuthenticationService).FullName);
            Assert.Equal("netTcpBinding", client.Binding);

            // The service as the README runs it, until it is stopped.
            using (var service = Process.Start(start))
            {
                try
                {
                    service.StandardError.ReadToEndAsync();
                    var running = Task.Run(() =>
                    {
                        string line;
                        while ((line = service.StandardOutput.ReadLine()) != null && !line.Contains("is running"))
                        {
                        }
                        return line;
                    });
                    Assert.True(running.Wait(60000) && running.Result != null, "the service did not start");

                    // A program's client (the XML authentication's, with its callback) opens its session and pings it.
                    // Under Mono the service's replies (RegisterClient's user state) do not reach the client: the test
                    // stops at the one-way calls.
                    using (var factory = new DuplexChannelFactory<IAuthenticationService>(new InstanceContext(new Callbacks()), new NetTcpBinding(), new EndpointAddress(client.Address)))
                    {
                        var channel = factory.CreateChannel();
                        ((IClientChannel)channel).Open();
                        channel.ClientPing(1, "thumbprint");
                        Assert.Equal(CommunicationState.Opened, ((IClientChannel)channel).State);
                    }
                }
                finally
                {
                    service.Kill();
                    service.WaitForExit(10000);
                }
            }
        }

        /// <summary>The callbacks a program's client and a session's controller take.</summary>
        private sealed class Callbacks : IAuthenticationServiceCallback, IAuthenticationControlCallback
        {
            public void UserStateChanged(string userName, string userId, SessionChangedState changedState)
            {
            }

            public void UserAuthenticated(bool success)
            {
            }

            public void ControlRequested(ControlHandle handle)
            {
            }

            public void AuthenticationRequested(string userName, string password)
            {
            }

            public void MessageReceived(string message)
            {
            }

            public void DialogToFrontRequested()
            {
            }
        }

        private sealed class ManagerLocation : IConfigurationLocation
        {
            public ManagerLocation(IFolder folder)
            {
                ManagerFolder = folder;
            }

            public IFolder ManagerFolder { get; }
        }
    }
}
