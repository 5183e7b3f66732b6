/*
 * Stages user edits against a wrapped IUserManagement. Users are read from the wrapped instance
 * into local copies in _users. Every edit changes those copies at once and records a matching
 * UserAction in _actions. CommitChanges passes the wrapped instance to each recorded action's
 * Commit, in the order the edits were made. ResetChanges drops the actions and reloads the copies.
 * Reads and ValidateCollection see the staged copies, while the settings properties and session
 * calls go straight to the wrapped instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using NormeRex.Security.Common.Exceptions;
using NormeRex.PlugIns.Interfaces.Security;

namespace UserManagementLibrary.Transactions
{
    public partial class TransactionUserManagement : IUserManagement
    {
        /// <summary>
        /// Supplies the baseline users and receives the recorded actions on commit.
        /// </summary>
        private readonly IUserManagement _originalInstance;
        private readonly Func<IEnumerable<IUserSettings>, string> _validator;
        private readonly List<UserSettings> _users = new List<UserSettings>();
        /// <summary>
        /// Holds the pending edits in the order they were made, which is the order CommitChanges
        /// replays them.
        /// </summary>
        private readonly List<UserAction> _actions = new List<UserAction>();

        public TransactionUserManagement(IUserManagement originalInstance, Func<IEnumerable<IUserSettings>, string> validator)
        {
            if (originalInstance == null)
            {
                throw new ArgumentNullException("originalInstance");
            }
            _originalInstance = originalInstance;

            if (validator == null)
            {
                throw new ArgumentNullException("validator");
            }
            _validator = validator;

            // If the wrapped instance throws ObjectNotInitialisedException, _users stays empty
            // until Initialise loads it.
            try
            {
                UpdateUserCollectionFromOriginal();
            }
            catch (ObjectNotInitialisedException)
            {
            }
        }

        public void Initialise(string config)
        {
            // Forwards config with false as the second argument, then rebuilds the copies so they
            // match the newly initialised instance.
            _originalInstance.Initialise(config, false);
            UpdateUserCollectionFromOriginal();
        }

        private void UpdateUserCollectionFromOriginal()
        {
            // Clearing first makes a reload replace the copies rather than append to them; a null
            // result from GetUsers leaves the list empty.
            _users.Clear();

            var originalUsers = _originalInstance.GetUsers();
            if (originalUsers != null)
            {
                var newUsers = originalUsers.Select(us => new UserSettings(us));
                _users.AddRange(newUsers);
            }
        }

        public IEnumerable<IUserSettings> GetUsers()
        {
            // Returns an array copy, so callers cannot add or remove entries and later staged
            // changes to the list do not alter it.
            return _users.ToArray();
        }

        public IUserSettings GetUserSettings(string userName)
        {
            // Matching ignores case, so "ADMIN" finds "admin". SingleOrDefault throws if more than
            // one entry matches.
            return _users.SingleOrDefault(u => StringComparer.InvariantCultureIgnoreCase.Equals(u.UserName, userName));
        }

        public void CreateUser(IUserSettings settings)
        {
            // The duplicate check ignores case, so creating "Admin" fails when "admin" is staged.
            var us = GetUserSettings(settings.UserName);
            if (us != null)
            {
                throw new InvalidOperationException("User with the same name is already in use.");
            }
            // Stores a copy, so later changes to the caller's object do not reach the staged list.
            _users.Add(new UserSettings(settings));
            _actions.Add(UserAction.GetCreateUserAction(settings));
        }

        public void UpdateUser(IUserSettings settings)
        {
            // Unlike GetUserSettings, this lookup is an exact ordinal match, so "ADMIN" does not
            // find "admin" here.
            var us = _users.SingleOrDefault(u => u.UserName == settings.UserName);
            if (us == null)
            {
                throw new InvalidOperationException("User with a given name does not exist");
            }
            // Only these six fields are copied; UserName, LastLoginAttempt and the
            // password-history fields keep their staged values.
            us.FullName = settings.FullName;
            us.Password = settings.Password;
            us.IsEnabled = settings.IsEnabled;
            us.IsLocked = settings.IsLocked;
            us.Group = settings.Group;
            us.Level = settings.Level;
            _actions.Add(UserAction.GetUpdateUserAction(settings));
        }

        public void SetUserPassword(string userName, string oldPassword, string newPassword)
        {
            var us = _users.SingleOrDefault(u => u.UserName == userName);
            if (us == null)
            {
                throw new InvalidOperationException("User with a given name does not exist");
            }
            // The staged copy takes newPassword without checking oldPassword, which is only passed
            // on to the recorded action.
            us.Password = newPassword;
            _actions.Add(UserAction.GetSetPasswordUserAction(userName, oldPassword, newPassword));
        }

        public void SetUserEnabledState(string userName, bool state)
        {
            var us = _users.SingleOrDefault(u => u.UserName == userName);
            if (us == null)
            {
                throw new InvalidOperationException("User with a given name does not exist");
            }
            us.IsEnabled = state;
            _actions.Add(UserAction.GetSetEnabledStateUserAction(userName, state));
        }

        public void SetUserLockedState(string userName, bool state)
        {
            var us = _users.SingleOrDefault(u => u.UserName == userName);
            if (us == null)
            {
                throw new InvalidOperationException("User with a given name does not exist");
            }
            us.IsLocked = state;
            _actions.Add(UserAction.GetSetLockedStateUserAction(userName, state));
        }

        public void SetUserLoginSummary(string userName, string message)
        {
            var us = _users.SingleOrDefault(u => u.UserName == userName);
            if (us == null)
            {
                throw new InvalidOperationException("User with a given name does not exist");
            }
            us.LastLoginAttempt = message;
            _actions.Add(UserAction.GetSetUserLoginSummaryAction(userName, message));
        }

        public bool PasswordManagement
        {
            get { return _originalInstance.PasswordManagement; }
        }

        public bool PasswordValidation
        {
            get { return _originalInstance.PasswordValidation; }
        }

        public bool OSManagedSecurity
        {
            get { return _originalInstance.OSManagedSecurity; }
        }

        public SecurityLevels ConsoleAccess
        {
            get { return _originalInstance.ConsoleAccess; }
        }

        public bool TryStartEditingSession()
        {
            return _originalInstance.TryStartEditingSession();
        }

        public void CloseSession()
        {
            _originalInstance.CloseSession();
        }

        public string ValidateCollection()
        {
            return _validator(_users);
        }

        public void CommitChanges()
        {
            // If an action throws, the loop stops and _actions keeps every entry, including those
            // already committed. _users is not reloaded afterwards.
            foreach (var action in _actions)
            {
                action.Commit(_originalInstance);
            }
            _actions.Clear();
        }

        public void ResetChanges()
        {
            // Discards pending actions before reloading, so staged edits are lost and nothing
            // reaches the wrapped instance.
            _actions.Clear();
            UpdateUserCollectionFromOriginal();
        }
    }
}
