/*
 * Backs a WPF form for creating or editing one user account: it holds the editable fields, exposes
 * the authorisation groups and user levels to choose from, and builds a UserSettings snapshot for
 * saving. A new user gets a temporary id until the typed name is resolved against the system's
 * accounts, either asynchronously through the CheckIsUserExistInWindows command or synchronously
 * in SyncAndBuildSettings. Editing the UserName resets the resolved identity and the validated
 * flag. Validation is exposed through IDataErrorInfo, combining data-annotation attributes with
 * the user manager's own check. IsUserValid is true only after the name has been validated and the
 * last read of Error found no error.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.Desktop.Controls;
using NormeRex.PlugIns.Desktop;
using NormeRex.Security.Common;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;
using NormeRex.Security.SecurityManagement;
using NormeRex.Security.UserManagement.Helpers;

namespace App.Archiving
{
    internal class UserEditorViewModel : ViewModelBase, IDataErrorInfo
    {
        #region Fields

        /// <summary>
        /// Shared by every indexer call; its MemberName is overwritten before each property
        /// validation.
        /// </summary>
        private readonly ValidationContext _usedNamesValidationContext;
        private IEnumerable<string> _usedNames;
        private readonly IUserManagement _userManagement;
        private readonly bool _isEditorSystemAdministrator;
        private readonly ISecurityOptionsManagement _securityOptionsManagement;
        private readonly IAuthorisation _groupManagement;
        private readonly IWindowsAccounts _accounts;
        private readonly CurrentUser _currentUser;
        private readonly IMessageBoxManager _messageBoxManager;
        private string _userName = "";
        private string _userId;
        private string _fullName = "";
        private bool _isLocked;
        private bool _isEnabled;
        private readonly List<AuthorisationGroupTitle> _groups = new List<AuthorisationGroupTitle>();
        /// <summary>
        /// Starts at -1 so that the constructor's assignment of 0 passes the setter's equality
        /// check and builds the first group's view model.
        /// </summary>
        private int _selectedGroupId = -1;
        private string _group = "";
        private AuthorisationGroupViewModel _authorisationGroup;
        private UserLevel _level = UserLevel.User;
        private readonly ObservableCollection<UserLevel> _availableLevels;
        private bool _isLevelEnabled = true;
        private string _customFullName;
        private NotificationPanelType _userNameNotificationType;
        private string _userNameNotificationText;
        private bool _isLoading;
        private readonly bool _passwordValidation;
        private readonly bool _isWinAuth;
        private readonly string _domain;
        private bool _includeDomainHint;
        /// <summary>
        /// Set while Error reads the indexer, so those reads do not raise a change of Error again.
        /// </summary>
        private bool _recursiveGuard;
        /// <summary>
        /// Result of the last Error read; IsUserValid requires it to be null.
        /// </summary>
        private string _errorMessage;
        /// <summary>
        /// True after Populate or after an identity lookup completes, and reset by every UserName
        /// assignment.
        /// </summary>
        private bool _isUsernameValidated;

        #endregion

        #region Initialization


        public UserEditorViewModel(
            ISecurityOptionsManagement securityOptionsManagement,
            IUserManagement userManagement,
            IAuthorisation groupManagement,
            IWindowsAccounts accounts,
            CurrentUser currentUser,
            IMessageBoxManager messageBoxManager)
        {
            // Checks the typed name: it rejects an empty name, then a name the account service
            // reports as an accessible domain, then looks the identity up off the UI thread. A
            // found identity gives a non-temporary UserId, so the success or validation message is
            // shown; otherwise a warning says no account exists. Exceptions become a warning in
            // the notification panel, and IsLoading is reset in every case.
            CheckIsUserExistInWindows = new RelayCommand(async () =>
            {
                if (!IsUserNameEntered())
                    return;

                IsLoading = true;
                try
                {
                    if (!await IsAccountNameValidAsync())
                    {
                        ShowInvalidNameMessage();
                        return;
                    }

                    await SetUserAccountAsync();
                    UserNameNotificationVisibility(!IsUserIdTemporary);
                }
                catch (Exception ex)
                {
                    ShowErrorMessage(ex.Message);
                }
                finally
                {
                    IsLoading = false;
                }
            }, false);

            // Services are assigned before GetCurrentUserLevel below, which needs UserManagement
            // and CurrentUser.
            SecurityOptionsManagement = securityOptionsManagement ?? throw new ArgumentNullException(nameof(securityOptionsManagement));
            UserManagement = userManagement ?? throw new ArgumentNullException(nameof(userManagement));
            GroupManagement = groupManagement ?? throw new ArgumentNullException(nameof(groupManagement));
            Accounts = accounts ?? throw new ArgumentNullException(nameof(accounts));
            CurrentUser = currentUser ?? throw new ArgumentNullException(nameof(currentUser));
            _messageBoxManager = messageBoxManager ?? throw new ArgumentNullException(nameof(messageBoxManager));

            _isEditorSystemAdministrator = GetCurrentUserLevel() == UserLevel.SystemAdministrator;
            _passwordValidation = userManagement.PasswordValidation;
            _isWinAuth = !userManagement.ExplicitAuthentication;

            _usedNamesValidationContext = new ValidationContext(this, null, null);
            // A SystemAdministrator level is offered only when the editor is one; Populate may add
            // it later for display only.
            _availableLevels = new ObservableCollection<UserLevel> { UserLevel.User, UserLevel.UserAdministrator };

            if (IsEditorSystemAdministrator)
                _availableLevels.Add(UserLevel.SystemAdministrator);

            // A local context yields an empty domain.
            _domain = !WinContext.IsContextLocal(userManagement.UserDomainName) ? userManagement.UserDomainName : "";
            // Computed before any UserId exists, so UserNameReadonly is false here.
            ShouldIncludeDomainHint = ComputeIncludeDomainHint();
            // Generates the initial temporary UserId and clears FullName.
            OnUserChanged();
            OnGroupsChanged();

            SelectedGroupId = 0;
        }

        #endregion

        #region Properties

        internal IEnumerable<string> UsedNames
        {
            get => _usedNames;
            set => _usedNames = value;
        }

        private IUserManagement UserManagement { get; }

        private bool IsEditorSystemAdministrator => _isEditorSystemAdministrator;

        private ISecurityOptionsManagement SecurityOptionsManagement { get; }

        private IAuthorisation GroupManagement { get; }

        private IWindowsAccounts Accounts { get; }

        private CurrentUser CurrentUser { get; }

        private IMessageBoxManager MessageBoxManager => _messageBoxManager;

        [Required(ErrorMessage = "Username is required.")]
        [CustomValidation(typeof(CustomValidation), "CheckUserNameUniqueness")]
        [RegularExpression(@"^((?<domain>((?![\.\d\s\-]+$)[^\`\~\!\@\#\$\%\^\&\*\(\)\=\+_\[\]\{\}\\\/\|\;\:\'\""\,\<\>\?\s]{1,15})|(\.))[\\\/])?(?<name>(?![\.\s]+$)[^\<\>\+\=\;\,\?\*@\[\]\:\|\""\\\/\t\n\r]+)$", ErrorMessage = @"Username may not consist entirely of periods and/or spaces, or contain these characters: \ / "" [ ] : | < > + = ; , ? * @")]
        public string UserName
        {
            get => _userName;
            set
            {
                // Writes the field directly; the steps below run on every assignment, so even
                // re-entering the same name discards any resolved identity and clears the
                // notification.
                var setResult = Set(ref _userName, value, false, nameof(UserName));
                OnUserChanged();
                UserNameNotificationVisibility();
            }
        }

        public string UserId
        {
            get => _userId;
            private set => _userId = value;
        }

        /// <summary>
        /// True while the UserId is one generated by UserIds.GenerateTempId, meaning no system
        /// identity has been resolved yet.
        /// </summary>
        private bool IsUserIdTemporary => UserIds.IsTempId(UserId);

        [RegularExpression(@"^((?<domain>((?![\.\d\s\-]+$)[^\`\~\!\@\#\$\%\^\&\*\(\)\=\+_\[\]\{\}\\\/\|\;\:\'\""\,\<\>\?\s]{1,15})|(\.))[\\\/])?(?<name>(?![\.\s]+$)[^\<\>\+\=\;\,\?\*@\[\]\:\|\""\\\/\t\n\r]+)$", ErrorMessage = @"Full name may not consist entirely of periods and/or spaces, or contain these characters: \ / "" [ ] : | < > + = ; , ? * @")]
        public string FullName
        {
            get => _fullName;
            set
            {
                if (value == _fullName)
                    return;

                _fullName = value;
                RaisePropertyChanged(nameof(FullName));
                // CustomFullName is notified too, so bindings re-query its validation.
                RaisePropertyChanged(nameof(CustomFullName));
                RaisePropertyChanged(nameof(SummaryFullName));
            }
        }

        [RegularExpression(@"^((?<domain>((?![\.\d\s\-]+$)[^\`\~\!\@\#\$\%\^\&\*\(\)\=\+_\[\]\{\}\\\/\|\;\:\'\""\,\<\>\?\s]{1,15})|(\.))[\\\/])?(?<name>(?![\.\s]+$)[^\<\>\+\=\;\,\?\*@\[\]\:\|\""\\\/\t\n\r]+)$", ErrorMessage = @"Full name may not consist entirely of periods and/or spaces, or contain these characters: \ / "" [ ] : | < > + = ; , ? * @")]
        public string CustomFullName
        {
            get => _customFullName;
            set
            {
                if (value == _customFullName)
                    return;

                _customFullName = value;
                RaisePropertyChanged(nameof(CustomFullName));
                RaisePropertyChanged(nameof(SummaryFullName));
            }
        }

        /// <summary>
        /// The custom name wins when it is non-empty; otherwise the resolved full name is shown.
        /// </summary>
        public string SummaryFullName => !string.IsNullOrEmpty(_customFullName) ? _customFullName : _fullName;

        /// <summary>
        /// The name locks only once a real, non-temporary id is held, so a new or unresolved user
        /// stays editable.
        /// </summary>
        public bool UserNameReadonly => !string.IsNullOrEmpty(UserId) && !IsUserIdTemporary;

        public bool IsLocked
        {
            get => _isLocked;
            set
            {
                if (_isLocked == value)
                    return;

                _isLocked = value;
                RaisePropertyChanged(nameof(IsLocked));
            }
        }

        public bool IsEnabled
        {
            // Reads as enabled whenever the id is temporary, regardless of the stored flag.
            get => IsUserIdTemporary || _isEnabled;
            set
            {
                _isEnabled = value;
                RaisePropertyChanged(nameof(IsEnabled));
            }
        }

        public IEnumerable<AuthorisationGroupTitle> Groups => _groups;

        public int SelectedGroupId
        {
            get => _selectedGroupId;
            set
            {
                if (_selectedGroupId == value)
                    return;
                _selectedGroupId = value;

                // An out-of-range index is stored and notified but leaves Group and
                // AuthorisationGroup unchanged.
                if (value > -1 && value < _groups.Count)
                {
                    var groupTitle = _groups[value];
                    var groupDetails = GroupManagement.GetAuthorisationGroupDetails(groupTitle.Id);
                    // A title without stored details, such as the "None" entry added by
                    // OnGroupsChanged, gets a template group named after the title, and the user's
                    // Group becomes "None".
                    if (groupDetails == null)
                    {
                        Group = "None";
                        AuthorisationGroup = new AuthorisationGroupViewModel(GroupManagement.BuildGroupTemplate(), GroupManagement);
                        AuthorisationGroup.Name = groupTitle.Name;
                        AuthorisationGroup.Description = groupTitle.Description;
                    }
                    else
                    {
                        Group = groupTitle.Id;
                        AuthorisationGroup = new AuthorisationGroupViewModel(groupDetails, GroupManagement);
                    }
                }

                RaisePropertyChanged(nameof(SelectedGroupId));
            }
        }

        public string Group
        {
            get => _group;
            set
            {
                if (string.Equals(_group, value))
                    return;
                _group = value;
                RaisePropertyChanged(nameof(Group));
            }
        }

        public AuthorisationGroupViewModel AuthorisationGroup
        {
            get => _authorisationGroup;
            private set
            {
                if (ReferenceEquals(_authorisationGroup, value))
                    return;

                _authorisationGroup = value;
                RaisePropertyChanged(nameof(AuthorisationGroup));
            }
        }

        public IEnumerable<UserLevel> AvailableLevels => _availableLevels;

        public int SelectedLevelIndex
        {
            // Returns -1 when Level is not in the offered list; Populate adds SystemAdministrator
            // so such a user still resolves to an index.
            get => _availableLevels.IndexOf(Level);
            set
            {
                // Indices outside the list are ignored rather than changing Level.
                if (value > -1 && value < _availableLevels.Count)
                    Level = _availableLevels[value];
            }
        }

        public UserLevel Level
        {
            get => _level;
            set
            {
                if (_level == value)
                    return;

                _level = value;
                RaisePropertyChanged(nameof(Level));
                // The index is derived from Level, so it must be re-notified with it.
                RaisePropertyChanged(nameof(SelectedLevelIndex));
            }
        }

        public bool IsLevelEnabled
        {
            get => _isLevelEnabled;
            private set
            {
                if (_isLevelEnabled == value)
                    return;

                _isLevelEnabled = value;
                RaisePropertyChanged(nameof(IsLevelEnabled));
            }
        }

        public NotificationPanelType UserNameNotificationType
        {
            get => _userNameNotificationType;
            set
            {
                _userNameNotificationType = value;
                RaisePropertyChanged(nameof(UserNameNotificationType));
            }
        }

        public bool IsUserNameNotificationAvailable => !string.IsNullOrEmpty(_userNameNotificationText);

        public string UserNameNotificationText
        {
            get => _userNameNotificationText;
            set
            {
                _userNameNotificationText = value;
                RaisePropertyChanged(nameof(UserNameNotificationText));
                RaisePropertyChanged(nameof(IsUserNameNotificationAvailable));
            }
        }

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                RaisePropertyChanged(() => IsLoading);
            }
        }

        public bool PasswordValidation => _passwordValidation;

        public string Domain => _domain;

        public bool ShouldIncludeDomainHint
        {
            get => _includeDomainHint;
            private set => _includeDomainHint = value;
        }

        private bool IsUsernameValidated
        {
            get => _isUsernameValidated;
            set
            {
                _isUsernameValidated = value;
                // Only IsUserValid is notified, since this property is private.
                RaisePropertyChanged(nameof(IsUserValid));
            }
        }

        /// <summary>
        /// Both parts are needed: a lookup or Populate sets the flag, and reading Error sets
        /// _errorMessage.
        /// </summary>
        public bool IsUserValid => IsUsernameValidated && _errorMessage == null;

        public bool IsWinAuth => _isWinAuth;

        #region IDataErrorInfo members

        public string this[string columnName]
        {
            get
            {
                // Each column query notifies Error so bindings re-read the combined message;
                // inside Error the guard stops that loop.
                if (!_recursiveGuard)
                    RaisePropertyChanged(nameof(Error));

                // Columns that are not public properties of this type report no error.
                var prop = GetType().GetProperty(columnName);
                if (ReferenceEquals(prop, default(PropertyInfo)))
                    return null;

                var validationResult = new List<ValidationResult>();
                _usedNamesValidationContext.MemberName = columnName;

                // Runs the property's attributes (Required, the uniqueness check and the pattern);
                // only the first failure message is returned.
                var isValid = Validator.TryValidateProperty(prop.GetValue(this), _usedNamesValidationContext, validationResult);
                if (validationResult.Any())
                    return validationResult.First().ErrorMessage;

                // Only UserName goes on to the user manager's own check, which sees the whole
                // current settings snapshot.
                if (!string.Equals(columnName, nameof(UserName)))
                    return null;

                return UserManagement.ValidateUser(ExtractUserSettings());
            }
        }

        public string Error
        {
            get
            {
                _recursiveGuard = true;
                // A UserName error takes precedence over a CustomFullName error; FullName is not
                // part of this result.
                _errorMessage = this[nameof(UserName)] ?? this[nameof(CustomFullName)];
                RaisePropertyChanged(nameof(IsUserValid));
                _recursiveGuard = false;
                return _errorMessage;
            }
        }

        #endregion

        public GalaSoft.MvvmLight.CommandWpf.RelayCommand CheckIsUserExistInWindows { get; }

        private UserLevel GetCurrentUserLevel() => UserManagement.GetUserSettings(CurrentUser.UserId).Level;

        private void OnGroupsChanged()
        {
            // Rebuilds the list so the "None" title sits at index 0, which GetGroupIndex uses as
            // its fallback.
            _groups.Clear();

            _groups.AddRange(GroupManagement.GetAvailableAuthorisationGroups());

            var noneType = new AuthorisationGroupTitle("None", "None", "User cannot perform any restricted operation");
            if (_groups.Any())
                _groups.Insert(0, noneType);
            else
                _groups.Add(noneType);
        }

        /// <summary>
        /// Order matters: assigning UserName first runs OnUserChanged, which would otherwise wipe
        /// the UserId, FullName and IsEnabled set after it.
        /// </summary>
        public void Populate(IUserSettings userSettings)
        {
            UserName = userSettings.UserName;
            // Existing users keep their stored id; a settings object without one gets a temporary
            // id.
            UserId = !string.IsNullOrEmpty(userSettings.UserId) ? userSettings.UserId : UserIds.GenerateTempId();
            FullName = userSettings.FullName;
            CustomFullName = userSettings.CustomFullName;
            IsLocked = userSettings.IsLocked;
            IsEnabled = userSettings.IsEnabled;
            Level = userSettings.Level;
            SelectedGroupId = GetGroupIndex(userSettings);

            // The anonymous account, or a system administrator edited by a non-administrator, gets
            // a locked level; SystemAdministrator is added so SelectedLevelIndex can show it.
            if (Str.Cmpi(UserName, UserManagement.AnonymousUserName) || Level == UserLevel.SystemAdministrator && !IsEditorSystemAdministrator)
            {
                IsLevelEnabled = false;
                _availableLevels.Add(UserLevel.SystemAdministrator);
            }

            // The loaded name is treated as already validated, undoing the reset caused by
            // assigning UserName.
            IsUsernameValidated = true;
            // Recomputed because the loaded UserId may now make the name read-only.
            ShouldIncludeDomainHint = ComputeIncludeDomainHint();
        }

        private bool ComputeIncludeDomainHint()
        {
            // The hint applies only when users can be created, the name is still editable, and the
            // Str.E check on Domain is false.
            return UserManagement.CanCreateUsers && !UserNameReadonly && !Str.E(Domain);
        }

        /// <summary>
        /// Resolves the identity synchronously on the calling thread before taking the snapshot, so
        /// a name never checked through the command is still matched to an account.
        /// </summary>
        public UserSettings SyncAndBuildSettings()
        {
            IsLoading = true;
            SynchAccount();
            IsLoading = false;
            return ExtractUserSettings();
        }

        /// <summary>
        /// UserName is trimmed and null becomes empty; Password is always empty in the snapshot.
        /// </summary>
        private UserSettings ExtractUserSettings() => new UserSettings
        {
            UserId = UserId,
            UserName = UserName?.Trim() ?? "",
            FullName = FullName,
            CustomFullName = CustomFullName,
            Group = Group,
            Level = Level,
            IsLocked = IsLocked,
            IsEnabled = IsEnabled,
            Password = ""
        };

        /// <summary>
        /// Any name change invalidates the previous lookup, so the user must be resolved again.
        /// </summary>
        private void OnUserChanged()
        {
            ClearUser();

            IsUsernameValidated = false;
        }

        private void ShowInvalidNameMessage()
        {
            MessageBoxManager.Show(
                "The domain name and user account name cannot match. Please use an account name that does not match the domain name.",
                "Invalid Name",
                MessageBoxButton.OK, MessageBoxImage.Asterisk, null);
        }

        private bool IsUserNameEntered()
        {
            if (!string.IsNullOrEmpty(UserName))
                return true;

            MessageBoxManager.Show(
                "To check whether a user account exists, please enter a username and try again.",
                "Invalid Name",
                MessageBoxButton.OK, MessageBoxImage.Asterisk, null);
            return false;
        }

        /// <summary>
        /// No argument just clears the notification; false warns that no account was found; true
        /// re-runs the UserName validation and shows either its error or the success message.
        /// </summary>
        private void UserNameNotificationVisibility(bool? hasAccount = null)
        {
            if (!hasAccount.HasValue)
                UserNameNotificationText = string.Empty;
            else if (!hasAccount.Value)
                ShowErrorMessage($"A Windows user account could not be found with the username {UserName}. Create a Windows account with this username so that the user account can access NormeRex Desktop.");
            else
            {
                var error = this[nameof(UserName)];
                if (!string.IsNullOrEmpty(error))
                    ShowErrorMessage(error);
                else
                    ShowSuccessMessage();
            }
        }

        private void ShowSuccessMessage()
        {
            UserNameNotificationType = NotificationPanelType.Success;
            UserNameNotificationText = "Windows user account exists.";
        }

        private void ShowErrorMessage(string message)
        {
            UserNameNotificationType = NotificationPanelType.Warning;
            UserNameNotificationText = message;
        }

        private int GetGroupIndex(IUserSettings userSettings)
        {
            // SingleOrDefault throws if two titles share the Id; no match falls back to index 0,
            // the "None" entry.
            var i = _groups.SingleOrDefault(g => string.Equals(g.Id, userSettings.Group));
            return i == null ? 0 : _groups.IndexOf(i);
        }

        /// <summary>
        /// Falls back to UserName only when FullName is null, not when it is empty.
        /// </summary>
        public override string ToString() => FullName ?? UserName;

        private Task<bool> IsAccountNameValidAsync()
        {
            // Runs on the thread pool; the name is valid only when it is not reported as an
            // accessible domain, which is the case ShowInvalidNameMessage describes.
            return Task.Run(() => !Accounts.IsDomainAccessible(UserName));
        }

        private async Task SetUserAccountAsync()
        {
            var securityAccount = await Task.Run(() => UserManagement.FindSystemIdentity(UserName));
            SetUserAccount(securityAccount);
        }

        /// <summary>
        /// A missing identity or empty id clears the user back to a temporary id; the name counts
        /// as validated either way, and the temporary id is what makes the caller report a missing
        /// account.
        /// </summary>
        private void SetUserAccount(ISecurityIdentity securityIdentity)
        {
            if (Str.E(securityIdentity?.Id ?? ""))
                ClearUser();
            else
                SetUserIdentity(securityIdentity);
            IsUsernameValidated = true;
        }

        private void SetUserIdentity(ISecurityIdentity securityIdentity)
        {
            UserId = securityIdentity.Id;
            // Writes the field directly, bypassing the UserName setter so OnUserChanged does not
            // discard the id just assigned.
            Set(ref _userName, Identity.GetIdentityName(securityIdentity, Domain), nameof(UserName));
            // Without extended properties the current FullName and IsEnabled values are kept.
            if (!securityIdentity.HasExtendedProps)
                return;

            FullName = securityIdentity.DisplayName;
            IsEnabled = !securityIdentity.IsDisabled;
        }

        private void ClearUser()
        {
            // A temporary id is kept as is; an empty or real id is replaced by a fresh temporary
            // one.
            if (Str.E(UserId) || !UserIds.IsTempId(UserId))
                UserId = UserIds.GenerateTempId();
            FullName = string.Empty;
            IsEnabled = true;
        }

        private void SynchAccount()
        {
            // Same lookup as SetUserAccountAsync, but blocking on the calling thread.
            var identity = UserManagement.FindSystemIdentity(UserName);
            SetUserAccount(identity);
        }

        #endregion
    }
}
