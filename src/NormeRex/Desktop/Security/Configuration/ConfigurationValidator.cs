/*
 * Checks a security configuration before it is applied and throws ArgumentException with a
 * user-facing message at the first rule broken. Validate stores the configuration in a field and
 * applies defaults to it. It then runs the checks in a fixed order: administrator accounts, the
 * routine account, domain reachability, name clashes with the domain, the data root folder and the
 * approved import folder. The helpers read the stored field rather than taking an argument, so
 * Validate must run first, and calls on one instance share that field.
 */
using App.FolderSecurity;
using NormeRex.PlugIns;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Security;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;
using System;
using System.IO;
using System.Linq;

namespace NormeRex.Desktop.Security.Configuration
{
    public partial class ConfigurationValidator
    {
        private readonly IWinUsers _winUsers;
        private readonly IWindowsAccounts _accounts;
        private readonly IImpersonation _impersonation;
        private readonly IFileSystem _fileSystem;
        /// <summary>
        /// Set by Validate and read by every check; null until the first call.
        /// </summary>
        private SecurityConfiguration _configuration;
        private readonly SecurityConfigurationDefaults _corrector = new SecurityConfigurationDefaults();

        public ConfigurationValidator(
            IWinUsers winUsers,
            IWindowsAccounts accounts,
            IImpersonation impersonation,
            IFileSystem fileSystem)
        {
            _winUsers = winUsers ?? throw new ArgumentNullException(nameof(winUsers));
            _accounts = accounts ?? throw new ArgumentNullException(nameof(accounts));
            _impersonation = impersonation ?? throw new ArgumentNullException(nameof(impersonation));
            _fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
        }

        private IWinUsers WinUsers => _winUsers;
        private IWindowsAccounts Accounts => _accounts;
        private IImpersonation Impersonation => _impersonation;
        private IFileSystem FileSystem => _fileSystem;
        private SecurityConfigurationDefaults Corrector => _corrector;

        private SecurityConfiguration Configuration
        {
            get { return _configuration; }
            set { _configuration = value; }
        }

        /// <summary>
        /// Both yield null while no configuration is set, and the checks use them without a null
        /// test, so they depend on Validate having set Configuration.
        /// </summary>
        private AssayDataFolder DataFolder => Configuration?.DataFolder;
        private ApprovedImportFolder ApprovedImportFolder => Configuration?.ApprovedImport;

        public void Validate(SecurityConfiguration configuration)
        {
            if (configuration is null) throw new ArgumentNullException(nameof(configuration));

            Configuration = configuration;
            // Defaults are applied before any check, so each check sees the configuration as
            // ApplyDefaults leaves it.
            Corrector.ApplyDefaults(configuration);

            ValidateAdministratorAccounts();
            ValidateAuthenticationRoutineAccount();
            ValidateAuthentication();
            ValidateUniqueNames();
            ValidateDataFolderSetting();
            ValidateApprovedImport();
        }

        private void ValidateAdministratorAccounts()
        {
            ValidateLogin(Configuration.Administrators.Primary);
            ValidateLogin(Configuration.Administrators.Secondary);

            // Empty logins pass ValidateLogin, so this is what rejects a configuration whose
            // GetAdministrators list is empty.
            if (!Configuration.Administrators.GetAdministrators().Any())
            {
                throw new ArgumentException("At least one administrator must be specified.");
            }
        }

        private void ValidateAuthentication()
        {
            // HasFlag lets Domain be combined with other contexts; any value carrying the Domain
            // bit triggers the reachability check.
            bool domainAuthEnabled = Configuration.Authentication.Context.HasFlag(AuthenticationContext.Domain);

            if (!domainAuthEnabled)
            {
                return;
            }

            string domainName = Configuration.Authentication.DomainName;
            bool isDomainServerValid = Accounts.IsDomainAccessible(domainName);

            if (!isDomainServerValid)
            {
                throw new ArgumentException($"The domain \"{domainName}\" could not be contacted.");
            }
        }

        private void ValidateUniqueNames()
        {
            // The routine account is included even when the method is not MAD, where its existence
            // was never checked.
            string[] userNames = new[]
            {
                Configuration.Administrators.Primary,
                Configuration.Administrators.Secondary,
                Configuration.Authentication.RoutineAccount
            };

            // A name clashes when Str.Cmpi matches it with the configured domain name or when it
            // is itself reachable as a domain; empty names never clash, and this check runs
            // whether or not domain authentication is on.
            bool domainAndAccountNamesMatch = userNames.Any(UserNameMatchesDomainName);

            if (domainAndAccountNamesMatch)
            {
                throw new ArgumentException("The domain name and user account name cannot match. Please use an account name that does not match the domain name.");
            }
        }

        /// <summary>
        /// Applies only to the NormeRex authentication method. The routine account must exist and
        /// must not belong to the administrators group.
        /// </summary>
        private void ValidateAuthenticationRoutineAccount()
        {
            AuthenticationMethod method = Configuration.Authentication.Method;
            bool isNormeRexAuthenticationMethod = (method == AuthenticationMethod.MAD);

            if (!isNormeRexAuthenticationMethod)
            {
                return;
            }

            string accountName = Configuration.Authentication.RoutineAccount;
            ISecurityIdentity routineAccount = Accounts.FindIdentity(accountName);

            if (routineAccount is null)
            {
                throw new ArgumentException($"Routine user {accountName} does not exist.");
            }

            ISecurityIdentity administratorGroup = Accounts.GetAdminsGroupIdentity();
            // Because of the negation, the exception below fires exactly when the admins group
            // contains the routine account.
            bool accountIsNotAdmin = !Accounts.GroupContains(administratorGroup, routineAccount);

            if (!accountIsNotAdmin)
            {
                throw new ArgumentException($"Routine user {accountName} must not be an administrator account.");
            }
        }

        private void ValidateDataFolderSetting()
        {
            // A data folder marked as the user default is accepted without its path being looked
            // at.
            if (DataFolder.IsUserDefault())
            {
                return;
            }

            if (Str.E(DataFolder.Path))
            {
                throw new ArgumentException("The data root folder must be specified.");
            }

            // The same two flags are passed to Paths.TryValidate here as for the approved import
            // folder; its message is appended to the exception text.
            bool isValid = Paths.TryValidate(DataFolder.Path, false, true, out string message);

            if (!isValid)
            {
                throw new ArgumentException($"The specified data root folder path {DataFolder.Path} is invalid. {message}");
            }
        }

        private void ValidateApprovedImport()
        {
            // With approved import off, neither path nor access is checked; the path check comes
            // first, so a malformed path is reported before the file system is touched.
            if (!ApprovedImportFolder.Enabled)
            {
                return;
            }

            ValidateApprovedImportPath();
            ValidateApprovedImportFolderAccess();
        }

        private void ValidateApprovedImportPath()
        {
            if (Str.E(ApprovedImportFolder.Folder))
            {
                throw new ArgumentException("The approved folder must be specified.");
            }

            bool isValid = Paths.TryValidate(ApprovedImportFolder.Folder, false, true, out string message);

            if (!isValid)
            {
                throw new ArgumentException($"The specified approved folder path {ApprovedImportFolder.Folder} is invalid. {message}");
            }
        }

        private void ValidateApprovedImportFolderAccess()
        {
            // Three outcomes: true returns silently, false becomes a "must exist" error, and any
            // exception from the access test is rethrown as a "could not be accessed" error
            // carrying the original as its inner exception.
            if (IsApprovedImportFolderAccessible()) return;

            throw new ArgumentException($"The approved folder {ApprovedImportFolder.Folder} must exist and be accessible{ImpersonationSuffix()}.");
        }

        private bool IsApprovedImportFolderAccessible()
        {
            try
            {
                return TestApprovedImportFolderAccess();
            }
            catch (Exception exception)
            {
                throw new ArgumentException($"The approved folder {ApprovedImportFolder.Folder} could not be accessed{ImpersonationSuffix()}.", exception);
            }
        }

        private string ImpersonationSuffix()
        {
            // For an impersonated folder the message ends "must exist and be accessible by the
            // specified account."; otherwise it ends right after "accessible".
            return (ApprovedImportFolder.IsImpersonated) ? " by the specified account" : "";
        }

        private bool TestApprovedImportFolderAccess()
        {
            ImpersonationAccount impersonationAccount = ApprovedImportFolder.GetImpersonationAccount();
            IFolder folder = FileSystem.GetFolder(ApprovedImportFolder.Folder);

            // The existence test runs inside Impersonate, so access is checked with the
            // impersonation account's rights, while the folder object is obtained beforehand under
            // the current identity.
            return Impersonation.Impersonate(impersonationAccount, () => folder.Exists());
        }

        private bool UserNameMatchesDomainName(string userName)
        {
            // Thanks to short-circuit evaluation, the IsDomainAccessible probe runs only for a
            // non-empty name that did not already match the configured domain name.
            if (!Str.E(userName) &&
                (Str.Cmpi(userName, Configuration.Authentication.DomainName) ||
                 Accounts.IsDomainAccessible(userName)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// An administrator left empty is skipped (the list is checked as a whole afterwards); a
        /// named one must be an existing account.
        /// </summary>
        private void ValidateLogin(string login)
        {
            if (Str.E(login))
            {
                return;
            }

            if (Accounts.FindIdentity(login) is null)
            {
                throw new ArgumentException($"Administrator {login} does not exist.");
            }
        }
    }
}
