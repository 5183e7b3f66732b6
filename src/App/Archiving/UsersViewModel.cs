/*
 * Holds the observable list of users for a security view and runs the add, modify and lock/unlock
 * commands against UserManagement. Users are read at construction and again by LoadUsersAsync,
 * each wrapped in a UserViewModel built with the group management service. Each command first
 * calls UserManagement through ExceptionHandler.Wrap and changes the local list only when that
 * returns true. The three summary flags are then re-raised. Setting SelectedUser hooks the chosen
 * user's PropertyChanged so the lock button label follows its IsLocked value, and re-evaluates the
 * modify and lock commands.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex;
using NormeRex.Common;
using NormeRex.PlugIns;
using NormeRex.Security.Data.Models;
using NormeRex.Security.SecurityManagement.Transactions;
using NormeRex.Security.UserManagement.ViewModels;

namespace App.Archiving
{
    internal partial class UsersViewModel : SecurityChildViewModel
    {
        private readonly TransactionGroupManagement groupManagement;
        private readonly UserSettingsDialogService userDetailsDialog;
        private readonly ObservableCollection<UserViewModel> users = new ObservableCollection<UserViewModel>();
        private UserViewModel selectedUser;
        private const string LockText = "Lock";
        private const string UnlockText = "Unlock";
        /// <summary>
        /// Stays "Lock" until SelectedUser is first assigned, because the constructor does not call
        /// UpdateLockButtonLabel.
        /// </summary>
        private string lockUnlockButtonLabel = LockText;
        /// <summary>
        /// Read once at construction and used by CanAddUser, while OnAddUserCommand checks the live
        /// UserManagement value again.
        /// </summary>
        private readonly bool canCreateUsers;
        private readonly RelayCommand addUserCommand;
        private readonly RelayCommand modifyUserCommand;
        private readonly RelayCommand lockUnlockUserCommand;

        public UsersViewModel(IDependencyContainer container) : base(container)
        {
            groupManagement = Container.Resolve<TransactionGroupManagement>();
            addUserCommand = new RelayCommand(OnAddUserCommand, CanAddUser);
            modifyUserCommand = new RelayCommand(OnModifyUserCommand, CanModifyUsers);
            lockUnlockUserCommand = new RelayCommand(OnLockUnlockUserCommand, CanLockUnlockUser);
            canCreateUsers = UserManagement.CanCreateUsers;
            userDetailsDialog = Container.Resolve<UserSettingsDialogService>();
            GetUsers();
            // Assigns the field directly, bypassing the setter, so no handler is attached and no
            // notification is raised.
            selectedUser = null;
        }

        private TransactionGroupManagement GroupManagement => groupManagement;

        private UserSettingsDialogService UserDetailsDialog => userDetailsDialog;

        public IEnumerable<UserViewModel> Users => users;

        public bool HasDisabledUsers
        {
            get { return users.Any(user => !user.IsEnabled); }
        }

        public bool HasUndefinedUsers
        {
            get { return users.Any(user => user.IsUndefined); }
        }

        public bool HasNoActiveAdministrators
        {
            get { return !users.Any(IsActiveAdministrator); }
        }

        public UserViewModel SelectedUser
        {
            get
            {
                return selectedUser;
            }
            set
            {
                // Returning early on the same instance avoids attaching OnSelectedUserChanged
                // twice.
                if (selectedUser == value)
                    return;
                // Detaching from the previous user stops a replaced view model from still updating
                // the label.
                if (selectedUser != null)
                    selectedUser.PropertyChanged -= OnSelectedUserChanged;
                selectedUser = value;
                if (selectedUser != null)
                    selectedUser.PropertyChanged += OnSelectedUserChanged;
                UpdateLockButtonLabel();
                RaisePropertyChanged(() => SelectedUser);
                modifyUserCommand.RaiseCanExecuteChanged();
                lockUnlockUserCommand.RaiseCanExecuteChanged();
            }
        }

        public string LockUnlockButtonLabel
        {
            get { return lockUnlockButtonLabel; }
            private set
            {
                if (lockUnlockButtonLabel == value) return;
                lockUnlockButtonLabel = value;
                RaisePropertyChanged(() => LockUnlockButtonLabel);
            }
        }

        public bool CanCreateUsers
        {
            get { return canCreateUsers; }
        }

        public RelayCommand AddUserCommand => addUserCommand;

        public RelayCommand ModifyUserCommand => modifyUserCommand;

        public RelayCommand LockUnlockUserCommand => lockUnlockUserCommand;

        public async Task LoadUsersAsync()
        {
            using (BeginBusy("Loading  users..."))
            {
                users.Clear();
                // The 200 ms delay runs alongside the reload, so the busy state lasts at least
                // that long even when the reload completes at once. The list is already cleared at
                // this point, and the returned string is ignored.
                await Task.WhenAll(Task.Delay(200), ReloadUserDataAsync());
                GetUsers();
            }
        }

        private void GetUsers()
        {
            AddUsers(GetUserViewModels());
        }

        private IEnumerable<UserViewModel> GetUserViewModels()
        {
            // The projection is lazy and is enumerated once by AddRange.
            return UserManagement.GetUsers().Select(settings => UserViewModel.Create(settings, GroupManagement));
        }

        private void AddUsers(IEnumerable<UserViewModel> viewModels)
        {
            users.AddRange(viewModels);
            RaiseUserStatusChanged();
        }

        private void RaiseUserStatusChanged()
        {
            RaisePropertyChanged("HasDisabledUsers");
            RaisePropertyChanged("HasUndefinedUsers");
            RaisePropertyChanged("HasNoActiveAdministrators");
        }

        private void OnSelectedUserChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsLocked changes affect the label. Other edits to the selected user are ignored
            // here.
            if (e.PropertyName != "IsLocked")
                return;
            UpdateLockButtonLabel();
        }

        private void UpdateLockButtonLabel()
        {
            string str;
            // A locked user gets "Unlock" and an unlocked one gets "Lock". With no selection the
            // label becomes "Unlock".
            if (selectedUser != null)
            {
                str = !selectedUser.IsLocked ? "Lock" : "Unlock";
            }
            else
                str = UnlockText;
            LockUnlockButtonLabel = str;
        }

        private bool IsActiveAdministrator(UserViewModel user)
        {
            // For example, an enabled SystemAdministrator who is locked does not count, so locking
            // the last such administrator makes HasNoActiveAdministrators true.
            return user.Level == UserLevel.SystemAdministrator && user.IsEnabled && !user.IsLocked;
        }

        private bool CanAddUser()
        {
            return CanCreateUsers;
        }

        private void OnAddUserCommand()
        {
            if (!UserManagement.CanCreateUsers)
                throw new InvalidOperationException("The requested operation is not supported in current configuration.");
            // The dialog receives the names of all current users. A null result ends the command
            // without any change.
            var settings = UserDetailsDialog.GetUserSettings(this.users.Select(user => user.UserName).ToList());
            if (settings == null)
                return;
            // If the add fails, nothing is added to the list.
            if (!ExceptionHandler.Wrap(() => UserManagement.AddUser(settings)))
                return;
            var viewModel = UserViewModel.Create(settings, GroupManagement);
            users.Add(viewModel);
            RaiseUserStatusChanged();
        }

        private void OnModifyUserCommand()
        {
            var userName = SelectedUser.UserName;
            var originalSettings = SelectedUser.GetSettings();
            // The selected user's own name is left out of the list given to the dialog, so keeping
            // the current name is not treated as a clash with itself.
            var newSettings = UserDetailsDialog.GetUserSettingsWithUpdate(users.Except(new UserViewModel[1]
            {
                SelectedUser
            }).Select(user => user.UserName).ToList(), originalSettings);
            // No call is made when the dialog returns null or settings equal to the originals.
            if (newSettings == null || originalSettings.Equals(newSettings))
                return;
            // The user is renamed only when the name differs ignoring case. Changing "anna" to
            // "Anna" skips RenameUser and goes straight to UpdateUser. A failed rename also stops
            // the update.
            if (!string.Equals(userName, newSettings.UserName, StringComparison.OrdinalIgnoreCase) && !ExceptionHandler.Wrap(() => UserManagement.RenameUser(userName, newSettings)))
                return;
            // If the update fails after a successful rename, the list keeps the old view model,
            // but the flags are still raised.
            if (ExceptionHandler.Wrap(() => UserManagement.UpdateUser(newSettings.UserId, newSettings)))
                UpdateUserInViewModelCollection(newSettings);
            RaiseUserStatusChanged();
        }

        private void UpdateUserInViewModelCollection(UserSettings settings)
        {
            // Replacing at the same index keeps the order. Going through the SelectedUser setter
            // moves the handler to the new instance and refreshes the label and commands.
            var index = this.users.IndexOf(SelectedUser);
            var viewModel = UserViewModel.Create(settings, GroupManagement);
            this.users[index] = viewModel;
            SelectedUser = viewModel;
        }

        private void OnLockUnlockUserCommand()
        {
            // The state is captured before the call so the lambda sends its inverse.
            var isLocked = SelectedUser.IsLocked;
            if (ExceptionHandler.Wrap(() => UserManagement.SetUserLockedState(this.SelectedUser.UserId, !isLocked)))
            {
                var settings = SelectedUser.GetSettings();
                // The lock flag is flipped on a copy of the local settings instead of reading the
                // user back from UserManagement.
                settings.IsLocked = !settings.IsLocked;
                UpdateUserInViewModelCollection(settings);
            }
            // Only this flag is raised, since locking changes only the active-administrator count.
            RaisePropertyChanged("HasNoActiveAdministrators");
        }

        private async Task<string> ReloadUserDataAsync()
        {
            var completionSource = new TaskCompletionSource<string>();
            // A first reload with false is followed by a second with true only when the summary
            // reports limited access. The task completes from whichever callback ends the
            // sequence, always with null, and stays pending if no callback runs.
            UserManagement.ReloadData(false, summary =>
            {
                if (summary.HasLimitedAccess)
                {
                    UserManagement.ReloadData(true, reloadSummary => completionSource.SetResult(null));
                    return;
                }
                completionSource.SetResult(null);
            });
            return await completionSource.Task;
        }
    }
}
