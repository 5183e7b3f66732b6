/*
 * Exposes the logged-in account from the security client for binding, with display fallbacks for a
 * missing group and for guest users. The view model stores no values itself: each property reads
 * the client on every get. ReloadInformation therefore refreshes the client first and then raises
 * change notifications for the displayed properties.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NormeRex.Desktop.Shared;
using NormeRex.Desktop.Security;
using NormeRex.Security.Data.Models;

namespace NormeRex.Desktop.Shared
{
	public class SecurityManagerViewModel : ViewModelBase
	{
		private readonly ISecurityManagerClient userAccount;
		private readonly RelayCommand changePasswordCommand;

		public const string GuestMessage = "You are logged in as a guest.";

		public SecurityManagerViewModel(ISecurityManagerClient userAccount)
		{
			this.changePasswordCommand = new RelayCommand(ChangePassword);
			this.userAccount = userAccount;
		}

		public string LoggedInUserFullName => UserAccount.LoggedInUserFullName;

		public UserLevel? UserType              => UserAccount.UserType;

		public string AuthorizationGroup
		{
			get
			{
				string groupName = UserAccount.AuthorizationGroup;
				// A null or empty group shows as (None). UserGroupExists applies the same test.
				return !string.IsNullOrEmpty(groupName) ? groupName : "(None)";
			}
		}

		public string LastLoggedIn
		{
			get
			{
				// Guests get the fixed guest message instead of a last login value. A null
				// UserType is not Guest, so it shows the client's value.
				return UserType == UserLevel.Guest
					? GuestMessage
					: UserAccount.LastLoggedIn;
			}
		}

		public bool UserGroupExists => !string.IsNullOrEmpty(UserAccount.AuthorizationGroup);

		public ISecurityManagerClient UserAccount => userAccount;

		public bool CanChangePassword => UserAccount.ExplicitAuthentication;

		public RelayCommand ChangePasswordCommand => changePasswordCommand;

		private void ChangePassword()
		{
			// Null is passed to the client and the result is discarded. The displayed properties
			// are not refreshed afterwards.
			var result = UserAccount.ChangePassword(null);
		}

		public void ReloadInformation()
		{
			UserAccount.ReloadUserInformation();
			RaiseAllPropertyChanged();
		}

		/// <summary>
		/// CanChangePassword is not among the raised properties, so a change in explicit
		/// authentication is not announced.
		/// </summary>
		public void RaiseAllPropertyChanged()
		{
			RaisePropertyChanged(() => LoggedInUserFullName);
			RaisePropertyChanged(()  => UserType);
			RaisePropertyChanged(()  => AuthorizationGroup);
			RaisePropertyChanged(()  => LastLoggedIn);
			RaisePropertyChanged(()  => UserGroupExists);
		}

		#region [ Event args class -- UserGroupExistsEventArgs ] ----------------------------------------------------------------------------------------------------------------

		public class UserGroupExistsEventArgs : EventArgs
		{
			private readonly bool userGroupExists;

			public UserGroupExistsEventArgs(bool userGroupExists)
			{
				this.userGroupExists = userGroupExists;
			}

			public bool UserGroupExists => userGroupExists;
		}

		#endregion
	}
}
