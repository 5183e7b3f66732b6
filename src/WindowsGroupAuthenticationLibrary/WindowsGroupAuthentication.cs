/*
 * Authenticates users against Windows accounts in configured Windows groups, on top of the XML
 * user store inherited from SimpleXmlAuthentication. Initialise reads and cross-checks the local
 * and domain settings. LogIn then gets credentials from a callback, checks them through
 * WindowsGroupAuthenticationUtility, and records the user in a per-account session file, so a
 * later LogIn within the session duration is refused as already logged in. A user whose password
 * must change is held in an in-memory list until SetUserPassword succeeds and finishes the login.
 * GetUsers lists group members through the WinNT provider or AccountManagement principals and
 * merges each with its stored settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Linq;
using System.Security.Principal;
using Common;
using Common.Helpers;
using NormeRex.Security.Common;
using NormeRex.Security.Common.Exceptions;
using NormeRex.PlugIns.Interfaces.Security;
using XmlAuthenticationLibrary;
using ProtectedFileSerializer = Common.Helpers.ProtectedFileSerializer;

namespace WindowsGroupAuthenticationLibrary
{
    public class WindowsGroupAuthentication : SimpleXmlAuthentication
    {
        #region Private Field Member(s)

        /// <summary>
        /// Full path of the session record. There is one file per Windows account running the
        /// process, so different accounts on one machine do not share logins.
        /// </summary>
        private readonly string _recentLoggedInUserDetailsPath;

        #endregion

        #region Constructor(s)

        public WindowsGroupAuthentication()
        {
            // For the account "MACHINE\operator" the file is RecentlyLoggedInUser_operator.xml;
            // with no identity it is RecentlyLoggedInUser_.xml.
            var fileName = string.Format("RecentlyLoggedInUser_{0}.xml", GetCurrentWindowsUser());
            _recentLoggedInUserDetailsPath = Path.Combine(ProtectedFileSerializer.ProtectedFolder, fileName);
        }

        private string GetCurrentWindowsUser()
        {
            var currentIdentity = WindowsIdentity.GetCurrent();
            if (currentIdentity == null)
                return string.Empty;
            // Drops everything up to the first backslash, so "MACHINE\operator" gives "operator".
            // With no backslash IndexOf returns -1, so Substring(0) keeps the whole name.
            return currentIdentity.Name.Substring(currentIdentity.Name.IndexOf("\\") + 1);
        }

        #endregion

        #region Public Method(s)

        public override void Initialise(string config)
        {
            // Must run first because it loads _userCollection, which every setting below is read
            // from.
            base.Initialise(config);

            WindowsGroupUserDomain = _userCollection.WindowsGroupUserDomain;

            // An absent WindowsGroupUserManagementLocal element means local user management.
            if (!_userCollection.WindowsGroupUserManagementLocalSpecified)
            {
                WindowsGroupUserManagementLocal = true;
            }
            else
            {
                WindowsGroupUserManagementLocal = _userCollection.WindowsGroupUserManagementLocal;
            }

            // Only two combinations pass these two checks: local management with no domain, or
            // domain management with a domain named. The other two combinations throw.
            if (!WindowsGroupUserManagementLocal && string.IsNullOrEmpty(WindowsGroupUserDomain))
                throw new ArgumentException(
                    "The Users.xml configuration is invalid.  The WindowsGroupUserManagementLocal is set to false but the WindowsGroupUserDomain has not be specified.");

            if (WindowsGroupUserManagementLocal && !string.IsNullOrEmpty(WindowsGroupUserDomain))
                throw new ArgumentException(
                    "The Users.xml configuration is invalid.  The WindowsGroupUserManagementLocal is set to true and WindowsGroupUserDomain is specified.  If using local user management then do not specify a domain.");

            // WindowsGroupLocal also defaults to true when unspecified, so domain management
            // without this element still uses a machine group.
            if (_userCollection.WindowsGroupLocalSpecified)
            {
                IsWindowsGroupLocal = _userCollection.WindowsGroupLocal;
            }
            else
            {
                IsWindowsGroupLocal = true;
            }

            // Local management with a domain group is the only group combination rejected. Domain
            // management accepts either a machine group or a domain group.
            if (WindowsGroupUserManagementLocal && !IsWindowsGroupLocal)
                throw new ArgumentException(
                    "The Users.xml configuration is invalid.  The WindowsGroupUserManagementLocal is set to true and WindowsGroupLocal is set to false. If user management is local, then the group must be local too.");
        }

        public bool WindowsGroupUserManagementLocal { get; set; }
        public string WindowsGroupUserDomain { get; set; }
        public bool IsWindowsGroupLocal { get; set; }

        /// <summary>
        /// "." names the local machine to the logon and password-change calls. Otherwise the
        /// configured domain is passed.
        /// </summary>
        public string DomainName
        {
            get
            {
                if (WindowsGroupUserManagementLocal)
                {
                    return ".";
                }
                else
                {
                    return WindowsGroupUserDomain;
                }
            }
        }

        /// <summary>
        /// Root path for the WinNT provider. Its only caller requires local management, so in
        /// practice this resolves to the machine name.
        /// </summary>
        private string DirectoryEntryRoot
        {
            get
            {
                if (IsUserManagmentLocal)
                {
                    return "WinNT://" + Environment.MachineName;
                }
                else
                {
                    return "WinNT://" + DomainName;
                }
            }
        }

        public bool IsUserManagmentLocal
        {
            get { return WindowsGroupUserManagementLocal; }
        }

        /// <summary>
        /// These overrides report that passwords are checked against Windows but not managed by
        /// this store, and that the operating system owns the security data.
        /// </summary>
        public override bool PasswordManagement
        {
            get { return false; }
        }

        public override bool PasswordValidation
        {
            get { return true; }
        }

        public override bool OSManagedSecurity
        {
            get { return true; }
        }

        /// <summary>
        /// Returns null both on success and when the password must change, so callers must read
        /// mustChangePassword to tell the two apart. Any other error code becomes a message for
        /// display.
        /// </summary>
        private string PerformWindowsAuthentication(UserCredentials credentials, out bool mustChangePassword)
        {
            mustChangePassword = false;
            WindowsGroupAuthenticationUtility.LogonErrorCode errorCode;
            WindowsGroupAuthenticationUtility.AuthenticateUser(DomainName, credentials.UserName, credentials.Password, _userCollection.WindowsGroup, out errorCode);

            if (errorCode==WindowsGroupAuthenticationUtility.LogonErrorCode.None)
            {
                return null;
            }

            if (errorCode == WindowsGroupAuthenticationUtility.LogonErrorCode.ERROR_PASSWORD_MUST_CHANGE
                || errorCode == WindowsGroupAuthenticationUtility.LogonErrorCode.ERROR_PASSWORD_EXPIRED)
            {
                mustChangePassword = true;
                return null;
            }

            return WindowsGroupAuthenticationUtility.GetAuthenticateUserErrorMessage(errorCode);
        }

        protected override string LogIn(Func<object, UserCredentials?> credentialsProvider, object ownerWindowHandle, out string providedUserName)
        {
            ValidateState();

            // A non-expired record of an earlier login makes this call reset the timeout timer and
            // throw UserAlreadyLoggedInException instead of asking for credentials.
            LoggedInUser = LoadRecentlyLoggedInUser();
            if (LoggedInUser != null)
            {
                _timeOutTimer.Reset();
                throw new UserAlreadyLoggedInException();
            }
            providedUserName = null;
            try
            {
                UserCredentials? credentials = credentialsProvider(ownerWindowHandle);

                if (!credentials.HasValue)
                {
                    // user didn't enter the login credentials
                    return null;
                }
                // Set before authentication, so the caller learns which name was tried even when
                // the attempt fails.
                providedUserName = credentials.Value.UserName;

                bool mustChangePassword;
                var authenticationError = PerformWindowsAuthentication(credentials.Value, out mustChangePassword);

                // An empty result means either full success or a pending password change;
                // mustChangePassword decides which.
                if (string.IsNullOrEmpty(authenticationError))
                {
                    var userName = credentials.Value.UserName;
                    providedUserName = userName;

                    if (mustChangePassword)
                    {
                        // we need to temporarily store the user name(since user has not logged in and there is no login data stored) 
                        // because we want to display on the ChangePasswordUI screen the user 
                        // who's password needs to be changed, after a successful password change on that UI 
                        // the method will be triggered  again, and this time authentication (hopefully) will pass
                        if (!_usersWithChangePasswordRequired.Contains(userName))
                        {
                            // Stored lower-cased; GetUserSettingsImpl and SetUserPassword search
                            // the list ignoring case, so they find the entry whatever casing was
                            // typed.
                            _usersWithChangePasswordRequired.Add(userName.ToLowerInvariant());
                        }
                    }
                    else
                    {
                        // A successful login clears any pending change flag left by an earlier
                        // attempt before the session starts.
                        if (_usersWithChangePasswordRequired.Contains(userName, StringComparer.InvariantCultureIgnoreCase))
                        {
                            _usersWithChangePasswordRequired.Remove(userName.ToLowerInvariant());
                        }
                        CompleteLogIn(userName, credentials.Value.Password);
                    }
                }

                return authenticationError;
            }
            catch (Exception)
            {
                // Any exception from the callback or from authentication blanks the session record
                // before rethrowing, so a stale user is not restored by the next LogIn.
                SaveRecentlyLoggedInUser(string.Empty);
                throw;
            }
        }

        public override string AutoLogIn(string userName, string password)
        {
            // Blanking the record first stops LogIn from rejecting the attempt as already logged
            // in. Blanking it again afterwards leaves no record for a later interactive LogIn to
            // find.
            SaveRecentlyLoggedInUser(string.Empty);
            string providedUserName;
            var result = LogIn(
                h => new UserCredentials(userName, password), null,
                out providedUserName);
            SaveRecentlyLoggedInUser(string.Empty);
            return result;
        }

        public override void LogOut()
        {
            // Blanked after the base logout, so the next LogIn prompts for credentials.
            base.LogOut();
            SaveRecentlyLoggedInUser(string.Empty);
        }

        /// <summary>
        /// Shared end of a login, reached from LogIn on success and from SetUserPassword after a
        /// forced change. The password is kept because machine-group lookups impersonate the
        /// logged-in user.
        /// </summary>
        private void CompleteLogIn(string userName, string password)
        {
            LoggedInUser = userName;
            LoggedInUserPassword = password;
            _timeOutTimer.Reset();
            SaveRecentlyLoggedInUser(userName);
        }

        /// <summary>
        /// Yields a name only when the file exists, deserialises to a non-blank name, and its stamp
        /// is less than _sessionDuration seconds old. For a 600-second duration, a login stamped at
        /// 10:00:00 counts until just before 10:10:00. Read or format errors are swallowed and
        /// treated as no session.
        /// </summary>
        private string LoadRecentlyLoggedInUser()
        {
            if (!File.Exists(_recentLoggedInUserDetailsPath))
                return null;

            try
            {
                var details = ProtectedFileSerializer.Deserialize<LoggedInUserDetails>(_recentLoggedInUserDetailsPath);
                if (details != null && 
                    !string.IsNullOrWhiteSpace(details.UserName) && 
                    DateTime.Now < details.LogInTime.AddSeconds(_sessionDuration))
                {
                    return details.UserName;        
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        private void SaveRecentlyLoggedInUser(string userName)
        {
            // The stamp is always the current time. Saving an empty name therefore still writes a
            // file, but LoadRecentlyLoggedInUser rejects it as blank.
            var details = new LoggedInUserDetails
                              {
                                  LogInTime = DateTime.Now,
                                  UserName = userName
                              };
            try
            {
                // Write failures are swallowed, so the login or logout proceeds without an updated
                // record.
                ProtectedFileSerializer.Serialize(_recentLoggedInUserDetailsPath, details);
            }
            catch (Exception)
            {
            }
        }

        public override IEnumerable<IUserSettings> GetUsers()
        {
            // The configured WindowsGroup value is a comma-separated list of group names.
            var windowsUsers = GetAllWindowsUsersByGroups(_userCollection.WindowsGroup);

            // ToList processes every member immediately, including the store writes made in
            // GetUserSettings.
            return windowsUsers.Select(GetUserSettings).ToList();
        }

        /// <summary>
        /// Overwrites the stored full name with the Windows one, or with the account name when
        /// Windows has none. It then writes the result back through UpdateUser, so each GetUsers
        /// call brings the store in line with Windows.
        /// </summary>
        private IUserSettings GetUserSettings(WindowsUserDetails details)
        {
            var userSettings = GetUserSettingsImpl(details.UserName);
            userSettings.UserName = details.UserName;
            userSettings.FullName = string.IsNullOrEmpty(details.FullName) ? details.UserName : details.FullName;
            UpdateUser(userSettings.UserName, userSettings);
            return userSettings;
        }

        public override IUserSettings GetUserSettings(string userName)
        {
            return GetUserSettingsImpl(userName);
        }

        private EditableUserSettings GetUserSettingsImpl(string userName)
        {
            EditableUserSettings userSettings = null;

            // Defaults for a name the store lacks: the default authorisation group, enabled,
            // unlocked, and SystemAdministrator only when the name equals WindowsGroupSysAdmin
            // ignoring case.
            userSettings = new EditableUserSettings
                               {
                                   UserName = userName,
                                   FullName = userName,
                                   Group = _userCollection.DefaultAuthorisationGroup,
                                   IsEnabled = true,
                                   IsLocked = false,
                                   LastLoginAttempt = null,
                                   LastPasswordChange = new DateTime(),
                                   Level = StringComparer.InvariantCultureIgnoreCase.Equals(_userCollection.WindowsGroupSysAdmin, userName)
                                               ? UserLevel.SystemAdministrator : UserLevel.User,
                                   Password = null,
                                   PasswordHistory = new string[0],
                                   IsPasswordChangeRequired = _usersWithChangePasswordRequired.Contains(userName, StringComparer.InvariantCultureIgnoreCase)
                               };

            // A stored record replaces the defaults field by field, but IsPasswordChangeRequired
            // always comes from the in-memory list. With no stored record the defaults are saved
            // through CreateUser, so asking about an unknown name adds it to the store.
            var authInfo = base.GetUserSettings(userName);

            if (authInfo != null)
            {
                userSettings.UserName = authInfo.UserName;
                userSettings.FullName = authInfo.FullName;
                userSettings.Group = authInfo.Group;
                userSettings.Level = authInfo.Level;
                userSettings.LastPasswordChange = authInfo.LastPasswordChange;
                userSettings.IsEnabled = authInfo.IsEnabled;
                userSettings.IsLocked = authInfo.IsLocked;
                userSettings.LastLoginAttempt = authInfo.LastLoginAttempt;
            }
            else
                CreateUser(userSettings);

            return userSettings;
        }

        private IEnumerable<WindowsUserDetails> GetAllWindowsUsersByGroups(string windowsGroupsCsv)
        {
            // Only the fully local configuration reads the WinNT directory. Every configuration
            // involving a domain goes through AccountManagement principals.
            if (IsUserManagmentLocal && IsWindowsGroupLocal)
            {
                return GetAllWindowsUsersByGroupsWithActiveDirectory(windowsGroupsCsv);
            }
            else
            {
                return GetAllDomainUsersThatBelongToLocalMachineGroup(windowsGroupsCsv);
            }
        }

        private IEnumerable<WindowsUserDetails> GetAllDomainUsersThatBelongToLocalMachineGroup(
            string windowsGroupsCsv)
        {
            var result = new List<WindowsUserDetails>();
            // Split without trimming, so a space after a comma becomes part of the next group
            // name.
            var windowsGroups = windowsGroupsCsv.Split(',').ToList();
            foreach (var windowsGroup in windowsGroups)
            {
                var users = GetAllUsersOnDomainThatAreMemberOfGroup(IsWindowsGroupLocal, windowsGroup);

                // Keeps the first occurrence of each account name, compared case-sensitively. The
                // check runs per element, so it also sees users added earlier in this same loop.
                foreach (var user in users.Where(u => result.All( d => d.UserName != u.UserName )))
                {
                    result.Add(user);
                }
            }

            return result;
        }

        private IEnumerable<WindowsUserDetails> GetAllUsersOnDomainThatAreMemberOfGroup(
            bool isGroupLocal, string groupName)
        {
            var users = isGroupLocal
                            ? GetAllUsersInMachineGroupThatAreDomainUsers(groupName)
                            : GetAllUsersInDomainGroupThatAreDomainUsers(groupName);

            return users;
        }

        /// <summary>
        /// Keeps only principals from a domain context whose name matches DomainName ignoring case.
        /// Local machine accounts and accounts from other domains are dropped.
        /// </summary>
        private bool CompareDomainContext(Principal x)
        {
            return x.ContextType == ContextType.Domain
                   && StringComparer.InvariantCultureIgnoreCase.Equals(x.Context.Name, this.DomainName);
        }

        private IEnumerable<WindowsUserDetails> GetAllUsersInMachineGroupThatAreDomainUsers(string groupName)
        {
            // The machine group is read while impersonating the logged-in user with the stored
            // password, so LoggedInUser must be set before this runs.
            using (new Impersonation(DomainName, LoggedInUser.ToString(), LoggedInUserPassword))
                using(var context = new PrincipalContext(ContextType.Machine))
                    using (var machineGroup = GroupPrincipal.FindByIdentity(context, groupName))
                    {
                        var members = machineGroup.GetMembers();

                        // ToArray materialises the results inside the using blocks, before the
                        // context and the group are disposed.
                        return members
                            .Where(x =>CompareDomainContext(x))
                            .Select(x => new WindowsUserDetails { UserName = x.SamAccountName, FullName = x.DisplayName })
                            .ToArray();
                    }
        }

        private IEnumerable<WindowsUserDetails> GetAllUsersInDomainGroupThatAreDomainUsers(string groupName)
        {
            // A domain context with no name binds to the current computer's domain, using the
            // process's own credentials rather than the logged-in user's.
            using (var domainContext = new PrincipalContext(ContextType.Domain))
            using (var domainGroup = GroupPrincipal.FindByIdentity(domainContext, groupName))
            {
                var members = domainGroup.GetMembers();

                return members
                    .Where(x => CompareDomainContext(x))
                    .Select(x => new WindowsUserDetails { UserName = x.SamAccountName, FullName = x.DisplayName })
                    .ToArray();
            }
        }

        private IEnumerable<WindowsUserDetails> GetAllWindowsUsersByGroupsWithActiveDirectory(string windowsGroupsCsv)
        {

            if (!IsUserManagmentLocal)
            {
                throw new InvalidProgramException("Cannot use active directory to obtain users on domain.");
            }


            var result = new List<WindowsUserDetails>();
            var computerDirectory = new DirectoryEntry(DirectoryEntryRoot);

            var windowsGroups = windowsGroupsCsv.Split(',').ToList();

            foreach (var windowsGroup in windowsGroups)
            {
                // Finds the named group under the machine root; the ADSI "members" method returns
                // a COM collection that is enumerated below.
                var group = computerDirectory.Children.Find(windowsGroup, "group");
                var members = group.Invoke("members", null);

                foreach (var objMember in (IEnumerable)members)
                {
                    var member = new DirectoryEntry(objMember);

                    // Skips built-in NT AUTHORITY principals.
                    if (member.Path.StartsWith("WinNT://NT AUTHORITY"))
                        continue;

                    // Same first-wins de-duplication across groups as in the domain path.
                    if (result.Any(d=>d.UserName==member.Name))
                        continue;

                    var details = new WindowsUserDetails
                    {
                        UserName = member.Name,
                        FullName = member.Properties["FullName"].Cast<string>().FirstOrDefault()
                    };
                    result.Add(details);
                }
            }

            return result;
        }

        /// <summary>
        /// Account name and display name gathered from Windows, before they are merged with stored
        /// settings.
        /// </summary>
        private class WindowsUserDetails
        {
            public string UserName { get; set; }
            public string FullName { get; set; }
        }

        #endregion

        /// <summary>
        /// Changes the password in Windows through DomainName and maps known error codes to
        /// exceptions with user-facing messages. Any other non-None code throws with the code
        /// included in the text.
        /// </summary>
        public override void SetUserPassword(string userName, string oldPassword, string newPassword)
        {
            WindowsGroupAuthenticationUtility.ChangePasswordErrorCode passwordErrorCode;
            WindowsGroupAuthenticationUtility.ChangePassword(DomainName, userName, oldPassword, newPassword,
                                                             out passwordErrorCode);

            if (passwordErrorCode == WindowsGroupAuthenticationUtility.ChangePasswordErrorCode.ERROR_DOES_NOT_MEET_POLICY)
            {
                throw new Exception(
                        "The offered password does not meet the system security policy. Please try again.");
            }

            if (passwordErrorCode == WindowsGroupAuthenticationUtility.ChangePasswordErrorCode.ERROR_INVALID_PASSWORD)
            {
                throw new Exception(
                        "Current password is not correct. Please try again.");
            }

            if (passwordErrorCode == WindowsGroupAuthenticationUtility.ChangePasswordErrorCode.ERROR_INVALID_PARAMETER)
            {
                throw new Exception(
                        "(Experiment result, error code is not added) ERROR_INVALID_PARAMETER. Please try again.");
            }

            if (passwordErrorCode == WindowsGroupAuthenticationUtility.ChangePasswordErrorCode.ERROR_ACCESS_DENIED)
            {
                throw new Exception(
                        "(Experiment result, error code is not added) ERROR_ACCESS_DENIED (really password change forbidden). Please try again.");
            }

            if (passwordErrorCode != WindowsGroupAuthenticationUtility.ChangePasswordErrorCode.None)
            {
                throw new Exception(
                        "Unpredictable error occured during the operation. Error code: " + passwordErrorCode + ". Password was not changed");
            }

            // After a successful change, clears the pending flag. If nobody is logged in, this
            // completes a LogIn that stopped for a forced change, and the session starts with the
            // new password.
            if (_usersWithChangePasswordRequired.Contains(userName, StringComparer.InvariantCultureIgnoreCase))
            {
                _usersWithChangePasswordRequired.Remove(userName.ToLowerInvariant());
                if (LoggedInUser == null)
                    CompleteLogIn(userName, newPassword);
            }
        }

        /// <summary>
        /// No default user name is supplied.
        /// </summary>
        public override string DefaultUserName
        {
            get { return null; }
        }

        /// <summary>
        /// Held for the impersonation in GetAllUsersInMachineGroupThatAreDomainUsers.
        /// </summary>
        private string LoggedInUserPassword { get; set; }
        /// <summary>
        /// Names awaiting a forced password change, in lower case. The list lives only in memory,
        /// so a restart forgets it.
        /// </summary>
        private readonly List<string> _usersWithChangePasswordRequired = new List<string>();
    }
}
