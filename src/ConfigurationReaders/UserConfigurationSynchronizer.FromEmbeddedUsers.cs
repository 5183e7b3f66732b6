/*
 * Builds the user configuration from an embedded users file, merges settings from the legacy
 * configuration into it, and saves the result through the configuration gateway. WriteSettings
 * reads the embedded model into the Model field, and every migration step then changes that same
 * object in place. Authentication flags are set first, then extended users are merged, then
 * administrators and the autologin account are applied. User names are normalised against the
 * configured domain as they are merged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Desktop.Security;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;

namespace ConfigurationReaders
{
    internal class UserConfigurationSynchronizer : ConfigurationWriterBase
    {
        private readonly IConfigurationGateway configurationGateway;
        private readonly IWindowsAccounts accounts;
        private readonly IWinUsers winUsers;
        private Users model;

        public UserConfigurationSynchronizer(IConfigurationGateway configurationGateway, IWindowsAccounts accounts, IWinUsers winUsers)
        {
            this.configurationGateway = configurationGateway ?? throw new ArgumentNullException(nameof(configurationGateway));
            this.accounts             = accounts             ?? throw new ArgumentNullException(nameof(accounts));
            this.winUsers             = winUsers             ?? throw new ArgumentNullException(nameof(winUsers));
        }

        /// <summary>
        /// A single static comparer is shared by all instances; it is used only by the Union in
        /// MigrateUsers.
        /// </summary>
        private static readonly UserEqualityComparer userComparer = new UserEqualityComparer();

        private static UserEqualityComparer UserComparer => userComparer;

        private IConfigurationGateway ConfigurationGateway => configurationGateway;
        private IWindowsAccounts      Accounts             => accounts;
        private IWinUsers             WinUsers             => winUsers;

        private Users Model
        {
            get => model;
            set => model = value;
        }

        #region Migrator

        /// <summary>
        /// A null read result is treated as a corrupt file, so nothing is written in that case.
        /// </summary>
        protected override void WriteSettings()
        {
            Model = EmbeddedConfigurationGateway.ReadUsersConfiguration();

            if (Model == null)
                throw new Exception("Can't read users config because Users.xml file is corrupted.");

            AddLegacyUsers();
            ConfigurationGateway.WriteUsersConfiguration(Model);
        }

        #endregion Migrator

        #region Methods

        private void AddLegacyUsers()
        {
            var users = Model;

            // Makes sure later steps can run Union on the user array without a null check.
            if (users.User == null)
                users.User = Array.Empty<UsersUser>();

            // The order matters: MigrateAuthInfo runs first, and MigrateAdministrators adds or
            // removes accounts after the extended users are merged.
            MigrateAuthInfo();
            MigrateUsers();
            MigrateAdministrators();
        }

        private void MigrateUsers()
        {
            if (Configuration.Extended.IgnoreData)
                return;

            // Union keeps the embedded users first and adds an extended user only if the comparer
            // finds no match. Both lists are then run through CorrectUserName, which changes each
            // user object in place.
            Model.User = Model.User.Union(ExtendedUsers(), UserComparer)
                              .Select(CorrectUserName)
                              .ToArray();
        }

        private IEnumerable<UsersUser> ExtendedUsers()
        {
            // A null Users section gives no users. Each user is cloned and its UserId blanked, so
            // the configuration objects are never changed.
            return (Configuration.Extended.Users?.User ?? Array.Empty<UsersUser>()).Select(x =>
            {
                var user = ModelSerializer.Clone(x, false);
                user.UserId = string.Empty;
                return user;
            });
        }

        private void MigrateAdministrators()
        {
            var administrators = Configuration.Administrators.GetAdministrators().Select(CorrectUserName).ToArray();
            // The corrected administrator names are stored as one CSV value, formatted with the
            // invariant culture.
            Model.LocalSysAdmin = CsvFormatter.ConvertToCsv(administrators, System.Globalization.CultureInfo.InvariantCulture);

            foreach (var adminName in administrators)
                CreateAdministratorIfDoesNotExist(adminName);

            // The fixed "MAD Autologin" account exists only while autologin is enabled: it is
            // created or updated when enabled, and removed otherwise.
            if (IsThereAutologinToMigrate())
                MigrateAutoLoginAccount();
            else
                UpdateAutoLoginAdministratorIfNeeded(Model);
        }

        private void MigrateAuthInfo()
        {
            var users = Model;

            users.WindowsGroup   = Configuration.Authentication.Method == AuthenticationMethod.MAD ? Configuration.Authentication.Group : string.Empty;
            users.UserManagementLocalSpecified = true;
            users.UserManagementLocal          = (Configuration.Authentication.Context & AuthenticationContext.Local) != 0;
            // One assignment sets both the Specified flag and the value from the Domain bit of the
            // authentication context.
            users.UserManagementDomain         = (Model.UserManagementDomainSpecified = ((Configuration.Authentication.Context & AuthenticationContext.Domain) != 0));
            // The domain name is kept only when domain management is on; otherwise it becomes an
            // empty string.
            users.UserDomain      = Model.UserManagementDomain ? Configuration.Authentication.DomainName : string.Empty;
        }

        private static void UpdateAutoLoginAdministratorIfNeeded(Users users)
        {
            users.RemoveUser("MAD Autologin");
        }

        private void MigrateAutoLoginAccount()
        {
            // The account gets a fixed id, so later runs find and update the same entry.
            var user = Model.GetOrCreateUser("MAD Autologin", "fa364d55-a888-47b2-a75b-35f77576ab6d");

            user.Group = Configuration.Autologin.AuthorizationGroup;
            user.Level = UserLevel.User;
        }

        private void CreateAdministratorIfDoesNotExist(string name)
        {
            if (Str.E(name))
                return;

            var adminId = GetAdminIdFromWindowsSid(name);
            var user    = Model.GetOrCreateUser(name, adminId);

            // An existing group is kept and an empty one defaults to "Unrestricted", but the level
            // is always raised to SystemAdministrator.
            if (string.IsNullOrEmpty(user.Group))
                user.Group = "Unrestricted";

            user.Level = UserLevel.SystemAdministrator;
        }

        private string GetAdminIdFromWindowsSid(string name)
        {
            // The Windows SID lookup comes first, with the account identity lookup as a fallback;
            // if both fail, the id is null.
            return WinUsers.GetUserSid(name) ?? Accounts.FindIdentity(name)?.Id;
        }

        private bool IsThereAutologinToMigrate()
        {
            return Configuration.Autologin.Enabled == true;
        }

        private UsersUser CorrectUserName(UsersUser user)
        {
            // Changes the user in place and returns the same instance so it can be used directly
            // in Select.
            user.UserName = CorrectUserName(user.UserName);
            return user;
        }

        private string CorrectUserName(string username)
        {
            return Identity.CorrectIdentityName(username, Configuration.Authentication.DomainName);
        }

        #endregion Methods

        #region Nested Types

        private class UserEqualityComparer : IEqualityComparer<UsersUser>
        {
            public bool Equals(UsersUser x, UsersUser y)
            {
                // A null on either side never counts as a match.
                if (x == null || y == null)
                    return false;

                return NormeRex.Security.Data.Models.UserComparer.IsSameUser(x, y);
            }

            public int GetHashCode(UsersUser obj)
            {
                // Hashes only the user name, with 0 for a null name, so users that Union must
                // compare need equal names to land in the same hash bucket.
                return obj.UserName?.GetHashCode() ?? 0;
            }
        }

        #endregion Nested Types
    }
}
