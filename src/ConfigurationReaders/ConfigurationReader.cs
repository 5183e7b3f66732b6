/*
 * Readers that each fill one section of a SecurityConfiguration from up to three sources: a
 * `configuration` key/value object, a Users object and IRegistrySettings, with IWinUsers also used
 * to resolve an account SID. Each reader receives its sources in the constructor, rejecting null
 * with ArgumentNullException, and does all its work in Read. Read writes only to that reader's own
 * section and takes no input from other sections, so the shown code puts no order on the Read
 * calls. ConfigurationReaderBase adds a helper that turns a stored integer into an enum value,
 * with a fallback for numbers the enum does not declare.
 */
namespace ConfigurationReaders
{
    using System;
    using System.Linq;
    using NormeRex.Data;
    using NormeRex.Desktop.Security;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Interfaces;
    using NormeRex.Security.Data;
    using NormeRex.Security.Data.Helpers;
    using NormeRex.Security.Data.Interfaces;
    using NormeRex.Security.Data.Models;
    using NormeRex.Security.Files;
    using CultureInfoHolder = NormeRex.Analysis.Expressions.CultureInfoHolder;

    /// <summary>
    /// Fills the primary and secondary administrator names from the comma-separated LocalSysAdmin
    /// value of Users.
    /// </summary>
    internal class AdministratorsReader : IConfigurationReader
    {
        private readonly Users users;

        public AdministratorsReader(Users users)
        {
            this.users = users ?? throw new ArgumentNullException(nameof(users));
        }

        private Users Users
        {
            get { return users; }
        }

        public void Read(SecurityConfiguration configuration)
        {
            // A null LocalSysAdmin is replaced by an empty string, so the CSV parser is always
            // given text; parsing uses the shared CultureInfoHolder culture.
            var entries = CsvFormatter.ReadCsvToStrings(Users.LocalSysAdmin ?? string.Empty, CultureInfoHolder.Culture);

            // ElementAtOrDefault returns null past the end, which the ?? turns into an empty
            // string; for input "adm1" Primary is "adm1" and Secondary is "", and entries after
            // the second are ignored.
            configuration.Administrators.Primary = entries.ElementAtOrDefault(index: 0) ?? string.Empty;
            configuration.Administrators.Secondary = entries.ElementAtOrDefault(index: 1) ?? string.Empty;
        }
    }

    /// <summary>
    /// Fills the authentication section: method, routine account, domain, local/domain context and
    /// Windows group.
    /// </summary>
    internal class AuthenticationReader : IConfigurationReader
    {
        private readonly configuration madConfig;
        private readonly Users users;
        private readonly IRegistrySettings registry;
        private readonly IWinUsers winUsers;

        public AuthenticationReader(configuration madConfig, Users users, IRegistrySettings registry, IWinUsers winUsers)
        {
            this.madConfig = madConfig ?? throw new ArgumentNullException(nameof(madConfig));
            this.users = users ?? throw new ArgumentNullException(nameof(users));
            this.registry = registry ?? throw new ArgumentNullException(nameof(registry));
            this.winUsers = winUsers ?? throw new ArgumentNullException(nameof(winUsers));
        }

        private configuration MadConfig
        {
            get { return madConfig; }
        }

        private Users Users
        {
            get { return users; }
        }

        private IRegistrySettings Registry
        {
            get { return registry; }
        }

        private IWinUsers WinUsers
        {
            get { return winUsers; }
        }

        public void Read(SecurityConfiguration configuration)
        {
            var authentication = configuration.Authentication;

            // read the main authentication settings
            authentication.Method = GetAuthenticationMethod();
            // The registry stores the routine account as a SID; it is turned into a user name
            // here, and the SID itself is kept when no name is found.
            var routineSid = GetWinUserIdentityNameBySid(Registry.WindowsAccountRoutine);

            // When Str.E holds for the resolved value, RoutineAccount is set to the empty string
            // instead.
            authentication.RoutineAccount = Str.E(routineSid) ? string.Empty : routineSid;
            authentication.DomainName = Users?.UserDomain ?? string.Empty;

            // Context must be computed from both Users flags, so it comes from
            // GetAuthenticationContext rather than from a single field.
            authentication.Context = this.GetAuthenticationContext();
            // When Users gives no group, the fixed name "NormeRexDesktopUsers" is used.
            authentication.Group = Users?.WindowsGroup ?? "NormeRexDesktopUsers";
        }

        /// <summary>
        /// Matches the AuthenticationClass setting against the ClassName of each registered
        /// authentication plugin, using Str.Cmpi.
        /// </summary>
        private AuthenticationMethod GetAuthenticationMethod()
        {
            var authenticationClass = madConfig.GetValueOrDefault("AuthenticationClass", string.Empty);

            // When no plugin matches, FirstOrDefault yields a default KeyValuePair, so the result
            // is the default AuthenticationMethod value rather than an exception.
            return SecuritySettings.AuthenticationPlugins.FirstOrDefault(p => Str.Cmpi(p.Value.ClassName, authenticationClass)).Key;
        }

        /// <summary>
        /// Fetch the username for the specified SID
        /// </summary>
        /// <param name="identity">The security identifier.</param>
        /// <returns>The user name.</returns>
        private string GetWinUserIdentityNameBySid(string identity)
        {
            // The SID is first resolved to an identity name through IWinUsers, and
            // Identity.GetUserName then extracts the user name from it.
            var winUserName = Identity.GetUserName(winUsers.GetUserIdentityNameBySid(identity));

            return winUserName ?? identity;
        }

        /// <summary>
        /// Gets the authentication context for the security configuration.
        /// </summary>
        /// <returns>The context.</returns>
        private AuthenticationContext GetAuthenticationContext()
        {
            // The two results are OR-ed as flags: both enabled gives Local | Domain, only the
            // domain flag gives Domain.
            var context = GetLocalContext() | GetDomainContext();

            // When neither flag is enabled the combination is None, and Local is used instead, so
            // the context is never left as None.
            return context != AuthenticationContext.None ? context : AuthenticationContext.Local;
        }

        /// <summary>
        /// Gets the local context.
        /// </summary>
        /// <returns>The authentication context. Returns <see cref="AuthenticationContext.None"/> when not specified.</returns>
        private AuthenticationContext GetLocalContext()
        {
            // Both the Specified flag and the value must be true; a value of true with Specified
            // false still counts as not enabled.
            if (!(Users?.UserManagementLocalSpecified == true && Users.UserManagementLocal))
            {
                return AuthenticationContext.None;
            }

            return AuthenticationContext.Local;
        }

        /// <summary>
        /// Gets the domain context.
        /// </summary>
        /// <returns>The authentication context. Returns <see cref="AuthenticationContext.None"/> when not specified.</returns>
        private AuthenticationContext GetDomainContext()
        {
            // Same rule as the local check, applied to the domain flags.
            if (!(Users?.UserManagementDomainSpecified == true && Users.UserManagementDomain))
            {
                return AuthenticationContext.None;
            }

            return AuthenticationContext.Domain;
        }
    }

    /// <summary>
    /// Copies the session duration and the two user-refresh switches from the key/value
    /// configuration.
    /// </summary>
    internal class OptionsReader : IConfigurationReader
    {
        private readonly configuration madConfig;

        public OptionsReader(configuration madConfig)
        {
            this.madConfig = madConfig ?? throw new ArgumentNullException(nameof(madConfig));
        }

        private configuration MadConfig
        {
            get { return madConfig; }
        }

        public void Read(SecurityConfiguration configuration)
        {
            var options = configuration.Options;

            // The second argument of ParseInt and ParseBool is the value passed as the fallback: 0
            // for the duration and false for both refresh switches.
            options.SessionDuration = MadConfig.ParseInt("SessionDuration", 0);
            options.RefreshUsersOnAppLaunch = MadConfig.ParseBool("RefreshUsersOnAppLaunch", false);
            options.RefreshUsersOnSMLaunch = MadConfig.ParseBool("RefreshUsersOnSMLaunch", false);
        }
    }

    /// <summary>
    /// Fills the autologin section from the key/value configuration, the Users list and the
    /// registry.
    /// </summary>
    internal class AutologinReader : IConfigurationReader
    {
        private readonly configuration madConfig;

        private readonly Users users;
        private readonly IRegistrySettings registry;

        public AutologinReader(configuration madConfig, Users users, IRegistrySettings registry)
        {
            this.madConfig = madConfig ?? throw new ArgumentNullException(nameof(madConfig));
            this.users = users ?? throw new ArgumentNullException(nameof(users));
            this.registry = registry ?? throw new ArgumentNullException(nameof(registry));
        }

        private configuration MadConfig
        {
            get { return madConfig; }
        }

        private Users Users
        {
            get { return users; }
        }

        private IRegistrySettings Registry
        {
            get { return registry; }
        }

        public void Read(SecurityConfiguration configuration)
        {
            var autologin = configuration.Autologin;

            autologin.Enabled = ReadIsEnabledFlag();
            // The authorization group is taken from the user named "MAD Autologin"; when no such
            // user is found the group is null.
            autologin.AuthorizationGroup = Users.FindUserByName("MAD Autologin")?.Group;
            autologin.AnyWindowsAccount = Registry.AutologinAnyWindowsAccount;
        }

        /// <summary>
        /// Returns a tri-state: true or false only when UseAutologinAccount parses with
        /// bool.TryParse, which accepts "true"/"false" in any letter case; a missing key or other
        /// text gives null.
        /// </summary>
        private bool? ReadIsEnabledFlag()
        {
            if (bool.TryParse(MadConfig.GetValueOrDefault("UseAutologinAccount", string.Empty), out var isEnabled))
            {
                return isEnabled;
            }

            return null;
        }
    }

    internal abstract class ConfigurationReaderBase : IConfigurationReader
    {
        public abstract void Read(SecurityConfiguration configuration);

        /// <summary>
        /// Lets readers map a raw integer from storage onto an enum, using defaultValue for numbers
        /// that are not declared members.
        /// </summary>
        protected TEnum ToEnumOrDefault<TEnum>(int value, TEnum defaultValue)
            where TEnum : struct
        {
            // Enum.IsDefined checks the number against the declared members only, so a value such
            // as 99 that no member has returns defaultValue; a combination of flag members is not
            // a declared member either and also falls back.
            return Enum.IsDefined(typeof(TEnum), value) ? (TEnum)Enum.ToObject(typeof(TEnum), value) : defaultValue;
        }
    }

    internal class DataCertificationReader : IConfigurationReader
    {
        private readonly IRegistrySettings registry;

        public DataCertificationReader(IRegistrySettings registry)
        {
            this.registry = registry ?? throw new ArgumentNullException(nameof(registry));
        }

        private IRegistrySettings Registry
        {
            get { return registry; }
        }

        public void Read(SecurityConfiguration configuration)
        {
            // The registry integer is cast straight to DataCertificationMethod.
            configuration.DataCertification.Method = (DataCertificationMethod)Registry.DataCertificationMethod;
        }
    }

    /// <summary>
    /// Copies the approved-import folder settings and its impersonation credentials from the
    /// registry.
    /// </summary>
    internal class ApprovedImportFolderReader : ConfigurationReaderBase
    {
        private readonly IRegistrySettings registry;

        public ApprovedImportFolderReader(IRegistrySettings registry)
        {
            this.registry = registry ?? throw new ArgumentNullException(nameof(registry));
        }

        private IRegistrySettings Registry
        {
            get { return registry; }
        }

        public override void Read(SecurityConfiguration configuration)
        {
            var approvedImport = configuration.ApprovedImport;

            approvedImport.Enabled = Registry.UseApprovedImportFolder;
            approvedImport.Folder = Registry.ApprovedImportFolder;
            approvedImport.UseImpersonation = Registry.UseApprovedImportFolderImpersonation;
            approvedImport.Username = Registry.ApprovedImportFolderUsername;
            approvedImport.Password = Registry.ApprovedImportFolderPassword;
            approvedImport.Domain = Registry.ApprovedImportFolderDomain;
            // A stored logon type that LogonType does not declare falls back to NewCredentials.
            approvedImport.LogonType = ToEnumOrDefault(Registry.ApprovedImportFolderLogonType, LogonType.NewCredentials);
        }
    }

    /// <summary>
    /// Copies the assay data folder location, protection flag and custom credentials from the
    /// registry.
    /// </summary>
    internal class AssayDataFolderReader : ConfigurationReaderBase
    {
        private readonly IRegistrySettings registry;

        public AssayDataFolderReader(IRegistrySettings registry)
        {
            this.registry = registry ?? throw new ArgumentNullException(nameof(registry));
        }

        private IRegistrySettings Registry
        {
            get { return registry; }
        }

        public override void Read(SecurityConfiguration configuration)
        {
            var dataFolder = configuration.DataFolder;

            // When Str.E holds for the registry path, the literal marker "<UserDefault>" is stored
            // as the path instead.
            dataFolder.Path = Str.E(Registry.ProtectedDataFolder) ? "<UserDefault>" : Registry.ProtectedDataFolder;
            dataFolder.IsProtected = Registry.SecureFileProtection;
            dataFolder.UseCustomCredentials = Registry.UseCustomAssayDataFolderCredentials;
            dataFolder.Username = Registry.AssayDataFolderUsername;
            dataFolder.Password = Registry.AssayDataFolderPassword;
            dataFolder.Domain = Registry.AssayDataFolderDomain;
            // As with the approved-import folder, an undeclared logon type number falls back to
            // NewCredentials.
            dataFolder.LogonType = ToEnumOrDefault(Registry.AssayDataFolderLogonType, LogonType.NewCredentials);
        }
    }
}
