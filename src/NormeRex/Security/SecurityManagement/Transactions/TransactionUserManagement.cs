/*
 * Wraps another IUserManagement so that user edits are staged in a local list of UserSettings and
 * a queue of UserChangeRequest items, and reach the wrapped instance only when CommitChanges
 * replays the queue in order. Reads are served from the local list, which is rebuilt from the
 * wrapped instance's GetUsers on construction, Init, ReadConfig, ReloadData completion and
 * ResetChanges. Each staged edit first changes the local list, then queues a request and raises
 * StateChanged; commit and reset empty the queue and raise it too. Configuration properties,
 * validation and identity lookup pass straight through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Auditing;
using NormeRex.Common;
using NormeRex.Security.Common.Exceptions;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.SecurityManagement.Transactions
{
    public class TransactionUserManagement : IUserManagement
    {
        private readonly IUserManagement originalInstance;
        /// <summary>
        /// Latches to true after the first commit that replayed at least one request; nothing here
        /// sets it back to false, not even ResetChanges.
        /// </summary>
        private bool hasSubmittedChanges;

        // These members are:
        //   - created during initialisation and destroyed if the trasaction is reset
        //   - mutable within a transaction
        private event Action stateChanged;
        private readonly List<UserSettings> userSettings = new List<UserSettings>();                    // A replacement for the persistent list of users.
        private readonly List<UserChangeRequest> actions = new List<UserChangeRequest>();               // A list of pending changes.

        public TransactionUserManagement(IUserManagement originalInstance)
        {
            if (originalInstance == null) throw new ArgumentNullException("originalInstance");

            this.originalInstance = originalInstance;
            // The wrapped instance may not be initialised yet; its ObjectNotInitialisedException
            // is swallowed, leaving the local list empty until Init or ReadConfig rebuilds it.
            try
            {
                this.RefreshSettingsState();
            }
            catch (ObjectNotInitialisedException)
            {
                // do nothing, initialisation is in process    
            }
        }

        #region Trasaction specifics

        private List<UserChangeRequest> Actions
        {
            get { return this.actions; }
        }

        public bool HasPendingChanges
        {
            get { return this.Actions.Count > 0; }
        }

        public bool HasSubmittedChanges
        {
            get { return this.hasSubmittedChanges; }
            private set { this.hasSubmittedChanges = value; }
        }

        private void RaiseStateChanged()
        {
            // The delegate is read into a local first, so a handler removed between the null check
            // and the call cannot leave a null to invoke.
            var handler = this.stateChanged;
            if (handler != null)
                handler();
        }

        #endregion

        public bool PasswordValidation { get { return originalInstance.PasswordValidation; } }
        public bool ExplicitAuthentication { get { return originalInstance.ExplicitAuthentication; } }
        public bool CanCreateUsers { get { return originalInstance.CanCreateUsers; } }
        public string AnonymousUserName { get { return originalInstance.AnonymousUserName; } }
        public SecurityLevels ConsoleAccess { get { return originalInstance.ConsoleAccess; } }
        public string UserDomainName { get { return originalInstance.UserDomainName; } }

        public event Action StateChanged
        {
            add { this.stateChanged += value; }
            remove { this.stateChanged -= value; }
        }


        public void Init(UserManagementSettings settings)
        {
            this.originalInstance.Init(settings);
            // The refresh follows the wrapped Init so the local list mirrors the newly initialised
            // data; queued requests are left untouched.
            RefreshSettingsState();
        }

        public void ReloadData(bool authenticate, Action<DataLoadSummary> onReloaded)
        {
            originalInstance.ReloadData(authenticate, _ =>
            {
                // The refresh runs inside the callback, before onReloaded, so the caller's
                // callback already sees the reloaded list.
                this.RefreshSettingsState();
                onReloaded(_);
            });
        }

        public void ReadConfig()
        {
            originalInstance.ReadConfig();
            RefreshSettingsState();
        }

        private void RefreshSettingsState()
        {
            // Cleared first, so if GetUsers returns null or throws, the local list stays empty.
            this.userSettings.Clear();

            var sourceSettings = this.originalInstance.GetUsers();
            if (sourceSettings != null)
            {
                // Each source item becomes a new UserSettings built from it, so the local list
                // holds its own instances.
                var clone = sourceSettings.Select(item => new UserSettings(item));
                this.userSettings.AddRange(clone);
            }
            Logger.Debug($"User collection updated in {nameof(TransactionUserManagement)}. Total count: {this.userSettings.Count}.", LogSource.Channel); 
        }

        #region User Management

        public IEnumerable<IUserSettings> GetUsers()
        {
            // Returns an array snapshot, so later adds or clears of the local list do not alter
            // what the caller is enumerating.
            return this.userSettings.ToArray();
        }

        public IUserSettings GetUserSettings(string userId)
        {
            IUserSettings result = this.GetUserSettingsPrivate(userId);
            // Falls back to the wrapped instance when the ID is not in the local list, including
            // when GetUserSettingsPrivate returns null for the ID without searching.
            return result ?? this.originalInstance.GetUserSettings(userId);
        }

        private UserSettings GetUserSettingsPrivate(string userId)
        {
            Logger.Debug($"{GetType()}.{nameof(GetUserSettingsPrivate)}({userId})", LogSource.Channel);
            // When Str.E(userId) holds, no search is made; otherwise the first entry whose UserId
            // matches under Str.Cmpi is returned.
            return !Str.E(userId)
                   ? this.userSettings.FirstOrDefault(u => Str.Cmpi(u.UserId, userId))
                   : null;
        }

        private bool IsUserNameExist(string userName)
        {
            return this.userSettings.Any(u => Str.Cmpi(u.UserName, userName));
        }

        public void AddUser(IUserSettings settings)
        {
            // Both duplicate checks run against the local list only, so users added earlier in the
            // same transaction count as existing.
            if (this.GetUserSettingsPrivate(settings.UserId) != null)
                throw new InvalidOperationException($"User with the ID `{settings.UserId}` already exists.");
            if (this.IsUserNameExist(settings.UserName))
                throw new InvalidOperationException($"User with the same name `{settings.UserName}` already exists.");

            // Separate UserSettings instances are built for the list and for the queued request,
            // so later edits to the list entry act on a different object than the one queued.
            this.userSettings.Add(new UserSettings(settings));
            this.RegisterAction(UserChangeRequest.ForAddUser(new UserSettings(settings)));
        }

        public string ValidateUser(IUserSettings user)
        {
            return this.originalInstance.ValidateUser(user);
        }

        public void RenameUser(string oldName, IUserSettings settings)
        {
            // Throws if any local user already has the new name; an oldName that no user has
            // throws from GetUserSettingsByName.
            if (this.IsUserNameExist(settings.UserName))
                throw new InvalidOperationException($"User with the same name {settings.UserName} is already exist.");

            var user = this.GetUserSettingsByName(oldName);

            if (Str.Cmpi(user.UserName, settings.UserName))  // don't rename if old and new names are equal
                return;


            user.UserName = settings.UserName;
            // The ID is replaced along with the name, so later ID lookups in this transaction must
            // use the new ID.
            user.UserId = settings.UserId;
            this.RegisterAction(UserChangeRequest.ForRenameUser(oldName, settings));
        }

        public void UpdateUser(string userId, IUserSettings updatedSettings)
        {
            // Looks up by ID and falls back to the new user name; if neither matches,
            // GetUserSettingsByName throws.
            var user = this.GetUserSettingsPrivate(userId) ?? this.GetUserSettingsByName(updatedSettings.UserName);
            // Captured before the fields are overwritten, so the queued request names the user by
            // its prior ID: updating ID "a" to "b" queues "a" together with settings carrying "b".
            var originalUserId = user.UserId;

            user.UserName = updatedSettings.UserName;
            user.UserId = updatedSettings.UserId;
            user.FullName = updatedSettings.FullName;
            user.CustomFullName = updatedSettings.CustomFullName;
            user.IsEnabled = updatedSettings.IsEnabled;
            user.IsLocked = updatedSettings.IsLocked;
            user.Group = updatedSettings.Group;
            user.Level = updatedSettings.Level;

            this.RegisterAction(UserChangeRequest.ForUpdateUser(originalUserId, updatedSettings));
        }


        public void SetUserPassword(string userId, string oldPassword, string newPassword)
        {
            // Each setter throws if the ID is not found, then queues the stored UserId rather than
            // the argument.
            var settings = this.GetUserSettingsById(userId);
            settings.Password = newPassword;

            this.RegisterAction(UserChangeRequest.ForSetPassword(settings.UserId, oldPassword, newPassword));
        }

        public void SetUserEnabledState(string userId, bool state)
        {
            var settings = this.GetUserSettingsById(userId);
            settings.IsEnabled = state;

            this.RegisterAction(UserChangeRequest.ForSetEnabledState(settings.UserId, state));
        }

        public void SetUserLockedState(string userId, bool state)
        {
            var settings = this.GetUserSettingsById(userId);
            settings.IsLocked = state;

            this.RegisterAction(UserChangeRequest.ForSetLockedState(settings.UserId, state));
        }

        public void SetUserLoginSummary(string userId, string message)
        {
            var settings = this.GetUserSettingsById(userId);
            settings.LastLoginAttempt = message;

            this.RegisterAction(UserChangeRequest.ForSetLoginSummary(settings.UserId, message));
        }

        private UserSettings GetUserSettingsById(string userId)
        {
            var settings = this.GetUserSettingsPrivate(userId);
            if (settings == null) throw new InvalidOperationException("User with a given ID does not exist.");
            return settings;
        }

        private UserSettings GetUserSettingsByName(string userName)
        {
            // SingleOrDefault throws if more than one user matches the name under
            // invariant-culture, case-insensitive comparison.
            var settings = this.userSettings.SingleOrDefault(u => StringComparer.InvariantCultureIgnoreCase.Equals(u.UserName, userName));
            if (settings == null) throw new InvalidOperationException($"User with a given name '{userName}' does not exist.");
            return settings;
        }

        #endregion

        #region Transaction Management

        private void RegisterAction(UserChangeRequest action)
        {
            // Requests are appended without merging, so repeated edits to one user are all
            // replayed on commit.
            this.Actions.Add(action);
            this.RaiseStateChanged();
        }

        public ISecurityIdentity FindSystemIdentity(string identityName)
        {
            return this.originalInstance.FindSystemIdentity(identityName);
        }

        public void CommitChanges()
        {
            // Replayed in the order they were registered; if an ApplyTo throws, the loop stops
            // before the queue is cleared, so every request stays queued, including those already
            // applied.
            foreach (var change in this.Actions)
            {
                change.ApplyTo(this.originalInstance);
            }

            if (!this.HasSubmittedChanges)
                if (this.Actions.Any())
                    this.HasSubmittedChanges = true;

            // The local list is not rebuilt here; it already reflects the replayed edits.
            this.Actions.Clear();
            this.RaiseStateChanged();
        }

        public void ResetChanges()
        {
            this.Actions.Clear();
            // Discards staged edits by rebuilding the local list from the wrapped instance.
            this.RefreshSettingsState();
            this.RaiseStateChanged();
        }

        #endregion
    }
}
