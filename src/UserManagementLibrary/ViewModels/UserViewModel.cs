/*
 * Edit model for one user account, validated through data-annotation attributes that WPF queries
 * via IDataErrorInfo. One constructor builds a blank user from security options, the names already
 * used and the group service; the other chains to it and copies an existing IUserSettings. Group
 * choice is an index into a list whose first entry is always a synthetic "None" title, and each
 * new index rebuilds AuthorisationGroup from the group service. Level choice is likewise an index
 * into the levels the editor may grant. FullName checks are skipped for Windows users, and
 * Password checks when password management is off.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

using NormeRex.PlugIns.Interfaces.Security;

using GalaSoft.MvvmLight;
using NormeRex.Security.UserManagement.ViewModels;

using UserManagementLibrary.Helpers;


namespace UserManagementLibrary.ViewModels
{
	public class UserViewModel : ViewModelBase, IUserSettings, IDataErrorInfo
	{
		string _userName = "";
		/// <summary>
		/// The pattern accepts letters, digits, spaces and dashes only, e.g. "jo-ann 2" passes and
		/// "jo.ann" fails; the named CustomValidation method also runs.
		/// </summary>
		[RegularExpression(@"^[a-zA-Z0-9\- ]+$", ErrorMessage = "User name can only contain alphanumeric characters, spaces and dashes. Any other characters are not permitted.")]
		[Required(ErrorMessage = "User Name is required.")]
		[CustomValidation(typeof(CustomValidation), "CheckUserNameUniqueness")]
		public string UserName
		{
			get => _userName;
			set
			{
				if (_userName == value) return;
				_userName = value;
				RaisePropertyChanged(nameof(UserName));
			}
		}

		string _fullName = "";
		[Required(ErrorMessage = "Full Name is required.")]
		[RegularExpression(@"^[a-zA-Z0-9\- ]+$", ErrorMessage = "User`s full name can only contain alphanumeric characters, spaces and dashes. Any other characters are not permitted.")]
		public string FullName
		{
			get => _fullName;
			set
			{
				if (_fullName == value) return;
				_fullName = value;
				RaisePropertyChanged(nameof(FullName));
			}
		}

		/// <summary>
		/// Set only by the copying constructor, so a user built by the blank-user constructor is
		/// never a Windows user.
		/// </summary>
		readonly bool _isWindowsUser;

		string _password = "";
		/// <summary>
		/// Strength and uniqueness come from the named CustomValidation methods; none of these
		/// rules run unless password management is on (see the indexer).
		/// </summary>
		[Required(ErrorMessage = "Password is required.")]
		[CustomValidation(typeof(CustomValidation), "CheckPaswordStrength")]
		[CustomValidation(typeof(CustomValidation), "CheckPaswordUniqueness")]
		public string Password
		{
			get => _password;
			set
			{
				if (_password == value) return;
				_password = value;
				RaisePropertyChanged(nameof(Password));
			}
		}

		bool _isLocked;
		public bool IsLocked
		{
			get => _isLocked;
			set
			{
				if (_isLocked == value) return;
				_isLocked = value;
				RaisePropertyChanged(nameof(IsLocked));
			}
		}

		bool _isEnabled;
		public bool IsEnabled
		{
			get => _isEnabled;
			set
			{
				if (_isEnabled == value) return;
				_isEnabled = value;
				RaisePropertyChanged(nameof(IsEnabled));
			}
		}

		readonly List<AuthorisationGroupTitle> _groups = new List<AuthorisationGroupTitle>();
		public IEnumerable<AuthorisationGroupTitle> Groups => _groups;

		/// <summary>
		/// -1 means nothing chosen yet, so the constructor's assignment of 0 differs and runs the
		/// setter's group lookup.
		/// </summary>
		int _selectedGroupId = -1;
		public int SelectedGroupId
		{
			get => _selectedGroupId;
			set
			{
				if (_selectedGroupId == value) return;
				_selectedGroupId = value;

				// Out-of-range values are still stored and announced, but leave Group and
				// AuthorisationGroup unchanged.
				if (value > -1 && value < _groups.Count)
				{
					AuthorisationGroupTitle title = _groups[value];
					AuthorisationGroup details = _groupManagement.GetAuthorisationGroupDetails(title.Id);
					// With no details for this id, the user is marked as in no group and a
					// template group carrying the title's name and description is shown instead.
					if (details == null)
					{
						Group = "None";
						AuthorisationGroup = new GroupViewModel(_groupManagement.BuildGroupTemplate());
						AuthorisationGroup.Name = title.Name;
						AuthorisationGroup.Description = title.Description;
					}
					else
					{
						Group = title.Id;
						AuthorisationGroup = new GroupViewModel(details);
					}
				}

				RaisePropertyChanged(nameof(SelectedGroupId));
			}
		}

		string _group = "";
		public string Group
		{
			get => _group;
			set
			{
				if (_group == value) return;
				_group = value;
				RaisePropertyChanged(nameof(Group));
			}
		}

		GroupViewModel _authorisationGroup;
		public GroupViewModel AuthorisationGroup
		{
			get => _authorisationGroup;
			private set
			{
				if (_authorisationGroup == value) return;
				_authorisationGroup = value;
				RaisePropertyChanged(nameof(AuthorisationGroup));
			}
		}

		/// <summary>
		/// Reassigned in the constructor, so this initial instance is replaced before any use.
		/// </summary>
		readonly ObservableCollection<UserLevel> _availableLevels = new ObservableCollection<UserLevel>();
		public IEnumerable<UserLevel> AvailableLevels => _availableLevels;

		/// <summary>
		/// Derived from Level: reading gives -1 when Level is not among the available levels, and
		/// out-of-range writes are ignored.
		/// </summary>
		public int SelectedLevelIndex
		{
			get => _availableLevels.IndexOf(Level);
			set
			{
				if (value > -1 && value < _availableLevels.Count)
				{
					Level = _availableLevels[value];
				}
			}
		}

		UserLevel _level = UserLevel.User;
		public UserLevel Level
		{
			get => _level;
			set
			{
				if (_level == value) return;
				_level = value;
				RaisePropertyChanged(nameof(Level));
				// SelectedLevelIndex has no field of its own, so bindings to it must be told
				// whenever Level changes.
				RaisePropertyChanged(nameof(SelectedLevelIndex));
			}
		}


		bool _isLevelEnabled = true;
		public bool IsLevelEnabled
		{
			get => _isLevelEnabled;
			private set
			{
				if (_isLevelEnabled == value) return;
				_isLevelEnabled = value;
				RaisePropertyChanged(nameof(IsLevelEnabled));
			}
		}

		public DateTime LastPasswordChange { get; private set; }
		public IEnumerable<string> PasswordHistory { get; private set; }
		public string LastLoginAttempt { get; private set; }
		public bool LastLoginAttemptSuccessful { get; private set; }
		public bool IsPasswordChangeRequired { get; private set; }

		public bool PasswordManagement => _passwordManagement;
		public bool IsWindowsUser => _isWindowsUser;

		# region Creation

		public UserViewModel(
			ISecurityOptions securityOptions,
			bool passwordManagement,
			IEnumerable<string> usedNames,
			IAuthorisation groupManagement,
			bool isEditorSystemAdministrator)
		{
			_groupManagement = groupManagement;
			SecurityOptions = securityOptions;
			_passwordManagement = passwordManagement;
			_isEditorSystemAdministrator = isEditorSystemAdministrator;

			UsedNames = usedNames;

			_validationContext = new ValidationContext(this, null, null);

			// Editors who are not system administrators can only grant User or UserAdministrator.
			_availableLevels = new ObservableCollection<UserLevel> { UserLevel.User, UserLevel.UserAdministrator };
			if (isEditorSystemAdministrator)
			{
				_availableLevels.Add(UserLevel.SystemAdministrator);
			}

			InitialiseGroups();
			// Index 0 is the None entry added by InitialiseGroups.
			SelectedGroupId = 0;
			IsEnabled = true;

			PasswordHistory = new string[0];
			LastPasswordChange = DateTime.UtcNow;
			LastLoginAttempt = null;
			LastLoginAttemptSuccessful = false;
		}

		void InitialiseGroups()
		{
			// The None title goes first so that index 0 always means no group, whether or not any
			// real groups exist.
			_groups.AddRange(_groupManagement.GetAvailableAuthorisationGroups());
			var notAssigned = new AuthorisationGroupTitle("None", "None", "User cannot perform any restricted operation");
			if (_groups.Any())
			{
				_groups.Insert(0, notAssigned);
			}
			else
			{
				_groups.Add(notAssigned);
			}
		}


		#region User

		public UserViewModel(
			ISecurityOptions securityOptions,
			bool passwordManagement,
			IUserSettings userSettings,
			bool isWindowsUser,
			IAuthorisation groupManagement,
			bool isEditorSystemAdministrator)
			: this(securityOptions, passwordManagement, Enumerable.Empty<string>(), groupManagement, isEditorSystemAdministrator)
		{
			_isWindowsUser = isWindowsUser;

			UserName = userSettings.UserName;
			FullName = userSettings.FullName;
			IsLocked = userSettings.IsLocked;
			IsEnabled = userSettings.IsEnabled;
			// A group id not found in the list falls back to index 0, the None entry.
			SelectedGroupId = GetSelectedGroupIdOrDefault(userSettings);

			// When a non-system-administrator edits a system administrator, the level is added so
			// the index lookup finds it, but the level control is locked. This must happen before
			// Level is set, or SelectedLevelIndex would read -1.
			if (userSettings.Level == UserLevel.SystemAdministrator && !isEditorSystemAdministrator)
			{
				IsLevelEnabled = false;
				_availableLevels.Add(UserLevel.SystemAdministrator);
			}
			Level = userSettings.Level;

			if (passwordManagement)
			{
				Password = userSettings.Password;
				// Keeps the first PasswordHistoryCount - 1 stored entries, e.g. a count of 5 keeps
				// 4; a count of 1 or less keeps none.
				PasswordHistory = new List<string>(userSettings.PasswordHistory.Take(securityOptions.PasswordHistoryCount - 1));
				LastPasswordChange = userSettings.LastPasswordChange;
			}
			LastLoginAttempt = userSettings.LastLoginAttempt;
			// The current settings hold no success flag of the last attempt: only a view model given carries one
			LastLoginAttemptSuccessful = userSettings is UserViewModel userViewModel && userViewModel.LastLoginAttemptSuccessful;
		}

		int GetSelectedGroupIdOrDefault(IUserSettings userSettings)
		{
			// SingleOrDefault throws InvalidOperationException if two groups share the id.
			AuthorisationGroupTitle groupTitle = _groups.SingleOrDefault(g => g.Id == userSettings.Group);
			return groupTitle != null ? _groups.IndexOf(groupTitle) : 0;
		}

		#endregion

		#endregion

		public override string ToString()
		{
			// Falls back only on null; an empty FullName yields an empty string.
			return FullName ?? UserName;
		}


		# region Validation
		// IDataErrorInfo (WPF only)

		readonly ValidationContext _validationContext;

		/// <summary>
		/// Names already taken, supplied only through the blank-user constructor.
		/// </summary>
		internal readonly IEnumerable<string> UsedNames;

		internal readonly ISecurityOptions SecurityOptions;

		readonly bool _passwordManagement;

		readonly IAuthorisation _groupManagement;

		bool _isEditorSystemAdministrator;

		/// <summary>
		/// Validates one property by name. Unknown names, FullName for Windows users and Password
		/// without password management give null, meaning valid; otherwise every attribute on that
		/// property runs and the first message is returned.
		/// </summary>
		public string this[string columnName]
		{
			get
			{
				PropertyInfo propertyInfo = GetType().GetProperty(columnName);
				if (propertyInfo == null) return null;

				if (IsWindowsUser && columnName == "FullName") return null;
				if (!_passwordManagement && columnName == "Password") return null;

				var validationResults = new List<ValidationResult>();
				// One context is shared by all calls, so MemberName is reset each time to the
				// property being checked.
				_validationContext.MemberName = columnName;
				Validator.TryValidateProperty(propertyInfo.GetValue(this, null), _validationContext, validationResults);
				return validationResults.Any() ? validationResults.First().ErrorMessage : null;
			}
		}

		/// <summary>
		/// Checks UserName, then FullName, then Password, and returns the first error found, or
		/// null when all pass.
		/// </summary>
		public string Error
		{
			get
			{
				string error = this["UserName"];
				if (error == null)
				{
					error = IsWindowsUser ? null : this["FullName"];
					if (error == null)
					{
						error = _passwordManagement ? this["Password"] : null;
					}
				}
				return error;
			}
		}
		# endregion


	}
}
