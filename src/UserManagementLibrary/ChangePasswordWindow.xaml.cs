using System;
using System.Windows;
using NormeRex.PlugIns.Interfaces.Security;

namespace UserManagementLibrary
{
	/// <summary>
	/// Interaction logic for ChangePasswordWindow.xaml: the user's new password, given twice and at least as long
	/// as the options ask, is set by the user management with the old one. Closes with OK only once it is set.
	/// </summary>
	internal partial class ChangePasswordWindow : Window
	{
		private readonly IUserManagement _userManagement;
		private readonly string _userName;
		private readonly ISecurityOptions _securityOptions;
		private readonly Action _resetTimeOutAction;

		public ChangePasswordWindow(IUserManagement userManagement, string userName, ISecurityOptions securityOptions, Action resetTimeOutAction, bool force)
		{
			if (userManagement == null) throw new ArgumentNullException("userManagement");
			if (securityOptions == null) throw new ArgumentNullException("securityOptions");
			if (resetTimeOutAction == null) throw new ArgumentNullException("resetTimeOutAction", "This parameter is required");
			_userManagement = userManagement;
			_userName = userName;
			_securityOptions = securityOptions;
			_resetTimeOutAction = resetTimeOutAction;

			InitializeComponent();
			UserNameTextBlock.Text = "User: " + userName;
			// A forced change tells the user why the window is shown.
			ForceTextBlock.Visibility = force ? Visibility.Visible : Visibility.Collapsed;
		}

		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			_resetTimeOutAction();
			string error = null;
			if (NewPasswordBox.Password != ConfirmPasswordBox.Password)
			{
				error = "Passwords do not match";
			}
			else if (NewPasswordBox.Password.Length < _securityOptions.PasswordMinLength)
			{
				error = string.Format("The password must be at least {0} characters long.", _securityOptions.PasswordMinLength);
			}
			else
			{
				try
				{
					_userManagement.SetUserPassword(_userName, OldPasswordBox.Password, NewPasswordBox.Password);
				}
				catch (Exception ex)
				{
					error = ex.Message;
				}
			}

			if (error != null)
			{
				ErrorTextBlock.Text = error;
				ErrorTextBlock.Visibility = Visibility.Visible;
				return;
			}
			DialogResult = true;
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			_resetTimeOutAction();
			DialogResult = false;
		}
	}
}
