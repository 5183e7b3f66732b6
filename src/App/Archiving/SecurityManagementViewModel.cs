/*
 * Drives the security management screen by tying together transaction managers for users, groups
 * and security options and two child panels, one for users and one for security logs. The
 * constructor resolves the managers and panels, hands each panel this instance, and builds the
 * relay commands that the view binds to. Pending changes decide whether Apply is enabled and
 * whether closing or refreshing first asks the user to save. Saving commits user changes and then
 * option changes, and any failure is reported in a message box. BusyScope sets IsLoading and
 * ProgressMessage while work runs and clears them when disposed.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using NormeRex.Security.Common;

namespace App.Archiving
{
    class SecurityManagementViewModel : SecurityViewModelBase
    {
        /// <summary>
        /// Used by AskSaveBeforeRefresh, and the three choices it lists are handled by
        /// HandleRefreshAnswer.
        /// </summary>
        private const string RefreshUnsavedChangesMessage = "There are changes that have not yet been saved, would you like to save the changes now before refreshing the data? Please select:\n\nYes - to save the changes.\nNo - to discard changes.\nCancel - to not refresh data.";
        private readonly NormeRex.Security.SecurityManagement.Transactions.TransactionGroupManagement groupManagement;
        private readonly NormeRex.Security.SecurityManagement.Transactions.TransactionSecurityOptionsManagement securityOptionsManagement;
        /// <summary>
        /// Computed once in the constructor from the current user's level, so these values do not
        /// follow later changes to that level.
        /// </summary>
        private readonly bool canManageGroups;
        private readonly bool canManageOptions;
        private readonly string lastLoginAttemptDetails;

        private readonly UsersViewModel usersPanel;
        private readonly SecurityLogsViewModel logsPanel;

        private bool isLoading;
        private string progressMessage;

        private readonly GalaSoft.MvvmLight.CommandWpf.RelayCommand openSecurityOptionsCommand;
        private readonly GalaSoft.MvvmLight.CommandWpf.RelayCommand openGroupManagementCommand;
        private readonly GalaSoft.MvvmLight.CommandWpf.RelayCommand applyChangesCommand;
        private readonly GalaSoft.MvvmLight.CommandWpf.RelayCommand refreshDataCommand;

        public SecurityManagementViewModel(NormeRex.PlugIns.IDependencyContainer container) : base(container)
        {
            groupManagement = Container.Resolve<NormeRex.Security.SecurityManagement.Transactions.TransactionGroupManagement>();
            securityOptionsManagement = Container.Resolve<NormeRex.Security.SecurityManagement.Transactions.TransactionSecurityOptionsManagement>();
            
            usersPanel = Container.Resolve<UsersViewModel>();
            // Gives the users panel a reference back to this view model.
            UsersPanel.SetOwner(this);

            logsPanel = Container.Resolve<SecurityLogsViewModel>();
            LogsPanel.SetOwner(this);

            // Keeps bindings on HasPendingChanges current, since that property is computed and
            // raises no notification of its own.
            UserManagement.StateChanged += new System.Action(OnUserManagementStateChanged);
            
            // The trailing false is MvvmLight's keepTargetAlive argument, so each command holds
            // its delegate by weak reference and this view model keeps the commands alive through
            // its fields.
            openSecurityOptionsCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(new System.Action(OpenSecurityOptions), false);
            openGroupManagementCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(new System.Action(OpenGroupManagement), false);
            // Apply is enabled only while HasPendingChanges is true, through CanApplyChanges.
            applyChangesCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(new System.Action(ApplyChanges), new System.Func<bool>(CanApplyChanges), false);
            refreshDataCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(new System.Action(RefreshData), false);

            // Only the SystemAdministrator level may manage groups, and option management uses the
            // same result.
            canManageGroups = CurrentUserSettings.Level == NormeRex.Security.Data.Models.UserLevel.SystemAdministrator;
            canManageOptions = CanManageGroups;
            // Built once at construction, so the text does not change while this view model lives.
            lastLoginAttemptDetails = $"Welcome, {CurrentUserSettings.GetDisplayName()}! {CurrentUser.LoggedInLastSummary}";
        }

        private NormeRex.Security.SecurityManagement.Transactions.TransactionGroupManagement GroupManagement => groupManagement;
        private NormeRex.Security.SecurityManagement.Transactions.TransactionSecurityOptionsManagement SecurityOptionsManagement => securityOptionsManagement;

        /// <summary>
        /// True if any of the three managers has submitted changes, and a null manager counts as
        /// having none. For example, if only the group manager has submitted changes, this is true.
        /// ShowRestartNoticeIfChanged reads it.
        /// </summary>
        public bool HasChanges => (UserManagement?.HasSubmittedChanges ?? false) || (GroupManagement?.HasSubmittedChanges ?? false) || (SecurityOptionsManagement?.HasSubmittedChanges ?? false);
        /// <summary>
        /// Only the user and options managers count here, and this value drives Apply and the save
        /// prompts on close and refresh.
        /// </summary>
        public bool HasPendingChanges => (UserManagement?.HasPendingChanges ?? false) || (SecurityOptionsManagement?.HasPendingChanges ?? false);
        
        public bool CanManageGroups => canManageGroups;
        public bool CanManageOptions => canManageOptions;
        public string LastLoginAttemptDetails => lastLoginAttemptDetails;

        public UsersViewModel UsersPanel => usersPanel;
        public SecurityLogsViewModel LogsPanel => logsPanel;

        public bool IsLoading
        {
            get => isLoading;
            set
            {
                isLoading = value;
                RaisePropertyChanged(() => IsLoading);
            }
        }

        public string ProgressMessage
        {
            get => progressMessage;
            private set
            {
                progressMessage = value;
                RaisePropertyChanged("ProgressMessage");
            }
        }

        public GalaSoft.MvvmLight.CommandWpf.RelayCommand OpenSecurityOptionsCommand => openSecurityOptionsCommand;
        public GalaSoft.MvvmLight.CommandWpf.RelayCommand OpenGroupManagementCommand => openGroupManagementCommand;
        public GalaSoft.MvvmLight.CommandWpf.RelayCommand ApplyChangesCommand => applyChangesCommand;
        public GalaSoft.MvvmLight.CommandWpf.RelayCommand RefreshDataCommand => refreshDataCommand;

        /// <summary>
        /// Returns true when the commit succeeds; otherwise it shows the error text and returns
        /// false, so callers can stop the close or refresh.
        /// </summary>
        public bool ConfirmSaveChanges()
        {
            if (!TryCommitChanges(out var errorMessage))
            {
                var result = MessageBoxManager.Show(errorMessage, "Save Changes Failed", MessageBoxButton.OK, MessageBoxImage.None, null, ActionArraySlot.Actions);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true when the window may close, and asks the user only if there are pending
        /// changes.
        /// </summary>
        public bool ConfirmClose()
        {
            if (!HasPendingChanges)
            {
                return true;
            }
            var result = AskSaveBeforeClose();
            return HandleCloseAnswer(result);
        }

        /// <summary>
        /// Yes closes only if the save succeeds, No closes and discards the changes, and Cancel or
        /// any other result keeps the window open.
        /// </summary>
        private bool HandleCloseAnswer(MessageBoxResult result) => result switch
        {
            MessageBoxResult.Yes => ConfirmSaveChanges(),
            MessageBoxResult.No => true,
            _ => false
        };

        private MessageBoxResult AskSaveBeforeClose() => MessageBoxManager.Show("There are unsaved configuration changes, would you like to save them?\r\nPress Yes to save the changes and close.\r\nPress No to discard the changes and close.\r\nPress Cancel to keep the application open.", "Unsaved Changes", MessageBoxButton.YesNoCancel, MessageBoxImage.Exclamation, null, ActionArraySlot.Actions);
        
        /// <summary>
        /// The notice appears only when some manager reports submitted changes.
        /// </summary>
        public void ShowRestartNoticeIfChanged()
        {
            if (HasChanges)
            {
                ShowRestartNotice();
            }
        }

        private void ShowRestartNotice()
        {
            var result = MessageBoxManager.Show("Log out and then back in for changes to take effect. Make sure you save your work and close all NormeRex Desktop windows.", "Change Security Management Settings", MessageBoxButton.OK, MessageBoxImage.Asterisk, null, ActionArraySlot.Actions);
        }

        /// <summary>
        /// Callers should dispose the returned scope, for example with a using block, so that
        /// IsLoading and ProgressMessage are reset.
        /// </summary>
        protected internal override System.IDisposable BeginBusy(string message)
        {
            return new BusyScope(this, message);
        }

        private void OnUserManagementStateChanged()
        {
            RaisePropertyChanged(() => HasPendingChanges);
        }

        private void OpenSecurityOptions()
        {
            bool passwordValidation = UserManagement.PasswordValidation;
            // The settings view model gets a snapshot of the current options, and the window is
            // shown modally.
            var window = Container.Resolve<NormeRex.Security.UserManagement.SecurityOptionsWindow>();
            var currentOptions = SecurityOptionsManagement.GetOptions();
            var settingsViewModel = new SecuritySettingsViewModel(currentOptions, passwordValidation, UserManagement.ExplicitAuthentication);
            window.DataContext = settingsViewModel;
            // ShowDialog returns bool?, and a null result is treated like Cancel, so nothing is
            // saved.
            if (!(window.ShowDialog() ?? false))
            {
                return;
            }
            var newOptions = settingsViewModel.ToSecurityOptions();
            // Saves only when the comparer finds the edited options differ from the snapshot,
            // which avoids a write when nothing changed.
            if (!NormeRex.Security.UserManagement.Helpers.CustomizableSecurityOptionsComparer.Instance.Equals(currentOptions, newOptions))
            {
                // A failure while saving is routed through ExceptionHandler.Wrap rather than
                // escaping this command handler.
                ExceptionHandler.Wrap(() => SecurityOptionsManagement.SaveOptions(newOptions));
            }
        }

        private void OpenGroupManagement()
        {
            var result = Container.Resolve<GroupManagementWindow>().ShowDialog();
        }

        /// <summary>
        /// Async void because it is bound directly as a command action; the users reload runs only
        /// after ConfirmRefresh allows it.
        /// </summary>
        private async void RefreshData()
        {
            if (!ConfirmRefresh())
            {
                return;
            }
            await UsersPanel.LoadUsersAsync();
        }

        private bool ConfirmRefresh()
        {
            if (!HasPendingChanges)
            {
                return true;
            }
            var result = AskSaveBeforeRefresh();
            return HandleRefreshAnswer(result);
        }

        private void ApplyChanges() => CommitChangesWithFeedback();

        private void CommitChangesWithFeedback()
        {
            if (TryCommitChanges(out var errorMessage))
            {
                return;
            }
            var result = MessageBoxManager.Show(errorMessage, "Apply Changes Failed", MessageBoxButton.OK, MessageBoxImage.Hand, null, ActionArraySlot.Actions);
        }

        /// <summary>
        /// Commits user changes first and option changes second, so if the user commit throws, the
        /// option commit does not run. errorMessage stays null on success and holds the exception
        /// message on failure.
        /// </summary>
        private bool TryCommitChanges(out string errorMessage)
        {
            errorMessage = default;
            try
            {
                UserManagement.CommitChanges();
                SecurityOptionsManagement.CommitChanges();
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = $"Unable to commit changes. {ex.Message}";
                return false;
            }
        }
        
        private MessageBoxResult AskSaveBeforeRefresh() =>  MessageBoxManager.Show(RefreshUnsavedChangesMessage, "Save Changes?", MessageBoxButton.YesNoCancel, MessageBoxImage.Exclamation, null, ActionArraySlot.Actions);

        /// <summary>
        /// Returns true when the refresh may proceed. Yes returns false after a failed commit, so
        /// the reload does not run over the unsaved state.
        /// </summary>
        private bool HandleRefreshAnswer(MessageBoxResult result)
        {
            switch (result)
            {
                case MessageBoxResult.Yes:
                    if (!ConfirmSaveChanges())
                    {
                        return false;
                    }
                    break;
                case MessageBoxResult.No:
                    // No discards pending changes in both managers before the reload, so the
                    // reload does not mix with stale edits.
                    UserManagement.ResetChanges();
                    SecurityOptionsManagement.ResetChanges();
                    break;
                // Cancel, or a dialog closed without a choice, leaves the data as it is.
                default:
                    return false;
            }
            return true;
        }

        private bool CanApplyChanges() => HasPendingChanges;

        /// <summary>
        /// Disposable scope that shows the owner as busy from construction until Dispose.
        /// </summary>
        private class BusyScope : IDisposable
        {
            private readonly SecurityManagementViewModel ownerViewModel;

            public BusyScope(SecurityManagementViewModel owner, string message)
            {
                // Throws before touching any state, so a null owner never leaves IsLoading set.
                ownerViewModel = owner ?? throw new ArgumentNullException(nameof(owner));
                Owner.IsLoading = true;
                Owner.ProgressMessage = message;
            }

            private SecurityManagementViewModel Owner => ownerViewModel;

            public void Dispose()
            {
                // Resets both values without restoring earlier ones, so the owner is left not busy
                // with an empty message.
                Owner.IsLoading = false;
                Owner.ProgressMessage = string.Empty;
            }
        }
    }
}
