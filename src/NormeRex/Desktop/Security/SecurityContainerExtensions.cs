/*
 * Registers the desktop security services in a dependency container: registry settings, protected
 * folders, Windows and Active Directory accounts, authentication, automatic log-out monitoring and
 * security configuration loading. Most entries are singletons. A few are factories that resolve a
 * provider or builder and return what it produces, so that object decides the result. Callers run
 * RegisterSecurityTypes during container setup and then resolve the interfaces it maps.
 */
using App.FolderSecurity;
using NormeRex.Desktop.Security.Configuration;
using NormeRex.PlugIns;
using NormeRex.PlugIns.IO;
using NormeRex.Security.Common;
using NormeRex.Security.Common.AD;
using NormeRex.Security.Common.UI.Helpers;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Files;
using NormeRex.Security.Impersonation;
using NormeRex.Security.SecurityManagement;
using NormeRex.Security.SecurityManagement.ActivityMonitoring;
using NormeRex.Security.UserManagement;
using System;

namespace NormeRex.Desktop.Security;

public static class SecurityContainerExtensions
{
    public static IDependencyContainer RegisterSecurityTypes(this IDependencyContainer container)
    {
        // The null check runs before any registration, so a null container fails without leaving a
        // partly filled container.
        if (container == null)
        {
            throw new ArgumentNullException("container");
        }
        container.RegisterSingleton<IRegistrySettings, Registry>();
        container.RegisterSingleton<IInternalSecurityAccountProvider, InternalSecurityAccountProvider>();
        container.RegisterSingleton<IProtectedManagerFolderProvider, ProtectedManagerFolderProvider>();
        // The protected manager folder is not constructed directly; the factory resolves the
        // folder provider and returns whatever its Get yields.
        container.RegisterFactory<IProtectedManagerFolder>((IDependencyContainer cntr) => cntr.Resolve<IProtectedManagerFolderProvider>().Get());
        container.RegisterSingleton<IProtectedFolder, IProtectedManagerFolder>();
        container.RegisterSingleton<IFileSystemVisitor, FileProtectorFactory>();
        container.RegisterSecurityConfigurationManagement();
        // WinUsers is registered under its own class and again under IWinUsers, so consumers can
        // ask for either.
        container.RegisterSingleton<ActiveDirectory.WinUsers>();
        container.RegisterSingleton<IWinUsers, ActiveDirectory.WinUsers>();
        container.RegisterSingleton<IWindowsAccounts, WindowsAccounts>();
        container.RegisterSingleton<ISystemContext, WindowsSystemContext>();
        container.RegisterSingleton<IAuthenticationDialog, AuthenticationDialog>();
        container.RegisterSingleton<IAccountAuthentication, AccountAuthentication>();
        // This is the only registration here that uses the Hierarchy lifetime rather than a
        // singleton.
        container.RegisterType<IUserManagementConsole, UserManagementConsole>(TypeLifetimes.Hierarchy);
        container.RegisterSingleton<ILogOutMonitoring, AutoLogOutMonitoring>();
        container.RegisterSingleton<SecurityManagerFactory>();
        container.RegisterSingleton<ISecurityConfigurationSourceProvider, SystemConfigurationSourceProvider>();
        // The configuration source comes from the provider's Create, so the provider decides which
        // source is used.
        container.RegisterFactory<ISecurityConfigurationSource>((IDependencyContainer cntr) => cntr.Resolve<ISecurityConfigurationSourceProvider>().Create());
        container.RegisterSingleton<IConfigurationLocation, ConfigurationLocation>();
        container.RegisterSingleton<IConfigurationBackup, ConfigurationBackup>();
        container.RegisterSingleton<ConfigurationFilesReader>();
        container.RegisterSingleton<SecurityConfigurationBuilder>();
        // The factory resolves SecurityConfiguration by having the singleton builder run Build
        // with false.
        container.RegisterFactory<SecurityConfiguration>((IDependencyContainer cntr) => cntr.Resolve<SecurityConfigurationBuilder>().Build(false));
        return container;
    }

    /// <summary>
    /// ConfigurationFilesGateway is registered as its concrete class and under the read-only,
    /// read-write and files gateway interfaces.
    /// </summary>
    private static void RegisterSecurityConfigurationManagement(this IDependencyContainer container)
    {
        container.RegisterSingleton<ConfigurationFilesGateway>();
        container.RegisterSingleton<IConfigurationReadonlyGateway, ConfigurationFilesGateway>();
        container.RegisterSingleton<IConfigurationGateway, ConfigurationFilesGateway>();
        container.RegisterSingleton<IConfigurationFilesGateway, ConfigurationFilesGateway>();
    }
}
