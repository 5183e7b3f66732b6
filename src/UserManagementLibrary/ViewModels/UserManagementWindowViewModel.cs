/*
 * Drives the user management window: it lists users, tracks the selection and exposes commands
 * that open add, modify, security options, group and log dialogs. Initialise must run before
 * anything else, because it stores the management objects and the timeout callback, loads every
 * user into the list and then marks the object ready. Changes from dialogs go to the transaction
 * managers through the exception helper, and the local list or selection is updated only when its
 * success flag comes back true. Most actions call the timeout reset callback first.
 * ValidateAndCommit checks and commits pending changes, and CloseDependentWindows shuts any child
 * windows still open.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NormeRex.Security.Common;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NormeRex.PlugIns.Interfaces.Security;
using NormeRex.Security.UserManagement.Transactions;
using NormeRex.Security.UserManagement.ViewModels;
using UserManagementLibrary.Transactions;
using WpfAuditTrailConsole;
using WpfLoginLogConsole;

namespace UserManagementLibrary.ViewModels
{
    internal class UserManagementWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Set true only as the last step of Initialise, so a throw partway through leaves it
        /// false; it gates ValidateObjectState and the add and enable CanExecute checks.
        /// </summary>
        private bool _isInitialised;
        private Action _resetTimeOutAction;
        /// <summary>
        /// The handler given here shows an exception's message in a message box titled "Error".
        /// </summary>
        private readonly ExceptionHelper _exceptionHelper = new ExceptionHelper(exc => System.Windows.MessageBox.Show(exc.Message, "Error"));

        private TransactionUserManagement _userManagement;
        private TransactionGroupManagement _groupManagement;
        private ILogInLog _logInLog;
        private IAuditTrail _auditTrail;
        /// <summary>
        /// Both consoles are created once and reused for every display; CloseDependentWindows
        /// closes them.
        /// </summary>
        private readonly WinWpfAuditTrailConsole _auditTrailConsole = new WinWpfAuditTrailConsole();
        private readonly WinWpfLogInLogConsole _logInLogConsole = new WinWpfLogInLogConsole();

        /// <summary>
        /// Initialise clears and refills this list, and AddUserCommandExecute appends to it; Users
        /// exposes it only as IEnumerable.
        /// </summary>
        private readonly ObservableCollection<UserViewModel> _users = new ObservableCollection<UserViewModel>();
        public IEnumerable<UserViewModel> Users
        {
            get { return _users; }
        }

        private UserViewModel _selectedUser = null;
        public UserViewModel SelectedUser
        {
            get { return _selectedUser; }
            set
            {
                // Throws before Initialise, so a binding cannot set a selection early.
                ValidateObjectState();
                if (_selectedUser == value) return;
                _selectedUser = value;
                // A null selection or an enabled user gives "Disable", and a disabled user gives
                // "Enable".
                EnableDisableButtonLabel = _selectedUser != null && _selectedUser.IsEnabled == false ? "Enable" : "Disable";
                RaisePropertyChanged("SelectedUser");
                // Both commands' CanExecute depend on SelectedUser, so the buttons must re-query
                // after each change.
                ModifyUserCommand.RaiseCanExecuteChanged();
                EnableDisableUserCommand.RaiseCanExecuteChanged();
                // A selection change counts as user activity for the timeout.
                _resetTimeOutAction();
            }
        }

        private ISecurityOptionsManagement _securityOptionsManagement;

        private SecurityOptionsWindow _securityOptionsWindow;
        private GroupManagementWindow _groupManagementWindow;

        private string _lastLoginAttemptDetails;
        public string LastLoginAttemptDetails
        {
            get { return _lastLoginAttemptDetails; }
            set
            {
                if (_lastLoginAttemptDetails == value) return;
                _lastLoginAttemptDetails = value;
                RaisePropertyChanged("LastLoginAttemptDetails");
            }
        }

        /// <summary>
        /// The starting value matches the label rule for a null selection.
        /// </summary>
        private string _enableDisableButtonLabel = "Disable";
        public string EnableDisableButtonLabel
        {
            get { return _enableDisableButtonLabel; }
            private set
            {
                if (_enableDisableButtonLabel == value) return;
                _enableDisableButtonLabel = value;
                RaisePropertyChanged("EnableDisableButtonLabel");
            }
        }

        private bool _isUserSystemAdministrator;
        public bool IsUserSystemAdministrator
        {
            get { return _isUserSystemAdministrator; }
            set
            {
                if (_isUserSystemAdministrator == value) return;
                _isUserSystemAdministrator = value;
                RaisePropertyChanged("IsUserSystemAdministrator");
            }
        }

        private bool _oSManagedSecurity;
        public bool OSManagedSecurity
        {
            get { return _oSManagedSecurity; }
            private set
            {
                if (_oSManagedSecurity == value) return;
                _oSManagedSecurity = value;
                RaisePropertyChanged("OSManagedSecurity");
            }
        }

        public RelayCommand OpenSecurityOptionsCommand { get; private set; }
        public RelayCommand OpenGroupManagementCommand { get; private set; }
        public RelayCommand AddUserCommand { get; private set; }
        public RelayCommand ModifyUserCommand { get; private set; }
        public RelayCommand EnableDisableUserCommand { get; private set; }
        public RelayCommand OpenAuditTrailCommand { get; private set; }
        public RelayCommand OpenLoginLogCommand { get; private set; }

        private IUserSettings _currentUserSettings;

        /// <summary>
        /// Commands exist before Initialise so bindings can attach, but the add and enable checks
        /// return false until then, and the audit and login commands stay disabled until their
        /// services are supplied.
        /// </summary>
        public UserManagementWindowViewModel()
        {
            AddUserCommand = new RelayCommand(AddUserCommandExecute, AddUserCommandCanExecute);
            ModifyUserCommand = new RelayCommand(ModifyUserCommandExecute, ModifyUserCommandCanExecute);
            EnableDisableUserCommand = new RelayCommand(EnableDisableUserCommandExecute, EnableDisableUserCommandCanExecute);
            OpenSecurityOptionsCommand = new RelayCommand(OpenSecurityOptionsCommandExecute);
            OpenGroupManagementCommand = new RelayCommand(OpenGroupManagementCommandExecute);
            OpenAuditTrailCommand = new RelayCommand(OpenAuditTrailCommandExecute, () => _auditTrail != null);
            OpenLoginLogCommand = new RelayCommand(OpenLoginLogCommandExecute, () => _logInLog != null);
        }

        private void OpenLoginLogCommandExecute()
        {
            // Re-checked because Execute can be invoked without CanExecute having been consulted.
            if (_logInLog != null)
            {
                _exceptionHelper.Wrap(() => _logInLogConsole.Display(_logInLog, _resetTimeOutAction));
            }
        }

        private void OpenAuditTrailCommandExecute()
        {
            if (_auditTrail != null)
            {
                _exceptionHelper.Wrap(() => _auditTrailConsole.Display(_auditTrail, _resetTimeOutAction));
            }
        }

        private void OpenGroupManagementCommandExecute()
        {
            _resetTimeOutAction();
            // The reference is kept so CloseDependentWindows can close this modal window while it
            // is open.
            _groupManagementWindow = new GroupManagementWindow();
            _groupManagementWindow.DataContext = new GroupManagementWindowViewModel(_groupManagement, _resetTimeOutAction, null);
            _groupManagementWindow.ShowDialog();
        }

        private void OpenSecurityOptionsCommandExecute()
        {
            // Read once so the view model and the save call both see the same value.
            var isPasswordManagementAvailable = _userManagement.PasswordManagement;
            _securityOptionsWindow = new SecurityOptionsWindow(_resetTimeOutAction);
            var securityOptionsViewModel = new SecurityOptionsViewModel(_securityOptionsManagement.GetOptions(), isPasswordManagementAvailable);
            _securityOptionsWindow.DataContext = securityOptionsViewModel;
            // ShowDialog returns bool?, so only an explicit true saves; false or null discards the
            // edits.
            if (_securityOptionsWindow.ShowDialog() == true)
            {
                var securityOptions = securityOptionsViewModel.Export();
                _exceptionHelper.Wrap(() => _securityOptionsManagement.SaveOptions(securityOptions, isPasswordManagementAvailable));
            }
            // Clearing the reference makes CloseDependentWindows skip a window that has already
            // closed.
            _securityOptionsWindow = null;
        }

        private bool AddUserCommandCanExecute()
        {
            // The && short-circuits, so _userManagement, which is null before Initialise, is not
            // read.
            return _isInitialised && _userManagement.OSManagedSecurity == false;
        }

        private void AddUserCommandExecute()
        {
            ValidateObjectState();
            _resetTimeOutAction();
            // Repeats the CanExecute rule because Execute can be called directly.
            if (_userManagement.OSManagedSecurity)
            {
                throw new InvalidOperationException("The requested operation is not supported in current configuration.");
            }
            var securityOptions = _securityOptionsManagement.GetOptions();
            var user = UserDetailsWindow.ShowAddUserDialog(securityOptions, _userManagement.PasswordManagement, _users.Select(u => u.UserName).ToList(), _groupManagement, _resetTimeOutAction, IsUserSystemAdministrator);
            // A null result means the dialog produced no user, so nothing changes.
            if (user == null) return;
            bool added;
            // The user is added to the local list only when the flag reports success; otherwise
            // the list is unchanged.
            _exceptionHelper.Wrap(() => _userManagement.CreateUser(user), out added);
            if (added)
            {
                _users.Add(user);
            }
        }

        private bool ModifyUserCommandCanExecute()
        {
            // There is no explicit initialisation check, but SelectedUser can only become non-null
            // through the setter, and the setter throws before Initialise.
            return SelectedUser != null;
        }

        private void ModifyUserCommandExecute()
        {
            ValidateObjectState();
            _resetTimeOutAction();
            var securityOptions = _securityOptionsManagement.GetOptions();
            var availableGroups = _groupManagement.GetAvailableAuthorisationGroups();
            // The OS-managed flag is passed on so the dialog can adapt, because modifying is
            // allowed in either security mode.
            var user = UserDetailsWindow.ShowModifyUserDialog(securityOptions, _userManagement.PasswordManagement, _userManagement.OSManagedSecurity, SelectedUser, _groupManagement, _resetTimeOutAction, IsUserSystemAdministrator);
            if (user == null) return;
            bool updated;
            _exceptionHelper.Wrap(() => _userManagement.UpdateUser(user), out updated);
            if (updated)
            {
                // If the dialog returns the same object as the current selection, the setter exits
                // early and raises nothing.
                SelectedUser = user;
            }
        }

        private bool EnableDisableUserCommandCanExecute()
        {
            // Short-circuit order keeps _userManagement from being read before Initialise.
            return _isInitialised && SelectedUser != null && _userManagement.OSManagedSecurity == false;
        }

        private void EnableDisableUserCommandExecute()
        {
            ValidateObjectState();
            _resetTimeOutAction();
            if (_userManagement.OSManagedSecurity)
            {
                throw new InvalidOperationException("The requested operation is not supported in current configuration.");
            }
            // Captured so the lambda and the later updates act on the same user.
            var user = SelectedUser;
            bool complete;
            // Requests the opposite state: a user with IsEnabled true is sent false.
            _exceptionHelper.Wrap(() => _userManagement.SetUserEnabledState(user.UserName, !user.IsEnabled), out complete);
            if (complete)
            {
                // The local state flips only after the manager call succeeded.
                user.IsEnabled = !user.IsEnabled;
                SelectedUser = user;
                // Set explicitly because user is the same object as _selectedUser, so the setter
                // above returns early and would not refresh the label.
                EnableDisableButtonLabel = user.IsEnabled ? "Disable" : "Enable";
            }
        }

        private void ValidateObjectState()
        {
            if (_isInitialised == false)
            {
                throw new InvalidOperationException("This object was not initialised yet");
            }
        }

        /// <summary>
        /// logInLog and auditTrail may be null and only disable their commands. The other
        /// references are required, but fields are stored as each check passes, so a later throw
        /// leaves earlier fields assigned while _isInitialised stays false. Calling it again
        /// rebuilds the list.
        /// </summary>
        public void Initialise(TransactionUserManagement userManagement, TransactionGroupManagement groupManagement, ISecurityOptionsManagement securityOptionsManagement, ILogInLog logInLog, IAuditTrail auditTrail, string userName, string loggedInLastSummary, Action resetTimeOutAction)
        {
            if (userManagement == null)
            {
                throw new ArgumentNullException("userManagement");
            }
            _userManagement = userManagement;
            if (groupManagement == null)
            {
                throw new ArgumentNullException("groupManagement");
            }
            _groupManagement = groupManagement;
            if (securityOptionsManagement == null)
            {
                throw new ArgumentNullException("securityOptionsManagement");
            }
            _securityOptionsManagement = securityOptionsManagement;
            _logInLog = logInLog;
            // Each optional service is followed by a refresh so its button's enabled state
            // matches.
            OpenLoginLogCommand.RaiseCanExecuteChanged();
            _auditTrail = auditTrail;
            OpenAuditTrailCommand.RaiseCanExecuteChanged();
            if (resetTimeOutAction == null)
            {
                throw new ArgumentNullException("resetTimeOutAction");
            }
            _resetTimeOutAction = resetTimeOutAction;
            // A name the manager does not know ends initialisation with ArgumentException.
            var currentUserSettings = _userManagement.GetUserSettings(userName);
            if (currentUserSettings == null)
            {
                throw new ArgumentException("The given user does not exist.");
            }
            _currentUserSettings = currentUserSettings;
            // This admin flag is passed to every row view model and to the add and modify dialogs.
            IsUserSystemAdministrator = _currentUserSettings.Level == UserLevel.SystemAdministrator;
            OSManagedSecurity = _userManagement.OSManagedSecurity;
            // The options are read once and shared by every row view model built below.
            var securityOptions = _securityOptionsManagement.GetOptions();
            _users.Clear();
            foreach (var userSettings in _userManagement.GetUsers())
            {
                var userViewModel = new UserViewModel(securityOptions, _userManagement.PasswordManagement, userSettings, _userManagement.OSManagedSecurity, _groupManagement, IsUserSystemAdministrator);
                _users.Add(userViewModel);
            }
            // The field is written directly because the setter would throw while _isInitialised is
            // still false, so the change is raised by hand.
            _selectedUser = null;
            RaisePropertyChanged("SelectedUser");
            LastLoginAttemptDetails = loggedInLastSummary;
            // Set last so every earlier step must succeed first.
            _isInitialised = true;
        }

        /// <summary>
        /// A non-null message from ValidateCollection returns false without committing. An
        /// exception from either call is turned into the message, for example "Unable to commit
        /// changes. " followed by the exception's text, and also returns false.
        /// </summary>
        public bool ValidateAndCommit(out string errorMessage)
        {
            try
            {
                errorMessage = _userManagement.ValidateCollection();
                if (errorMessage != null) return false;
                _userManagement.CommitChanges();
                return true;
            }
            catch (Exception e)
            {
                errorMessage = "Unable to commit changes. " + e.Message;
                return false;
            }
        }

        public void CloseDependentWindows()
        {
            UserDetailsWindow.CloseOpenedInstances();
            // The IsLoaded check skips windows that were never shown or have already closed.
            if (_securityOptionsWindow != null && _securityOptionsWindow.IsLoaded)
            {
                _securityOptionsWindow.Close();
            }
            if (_groupManagementWindow != null && _groupManagementWindow.IsLoaded)
            {
                _groupManagementWindow.Close();
            }
            _auditTrailConsole.Close();
            _logInLogConsole.Close();
        }

    }
}
