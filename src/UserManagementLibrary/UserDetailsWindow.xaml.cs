/*
 * A WPF dialog for adding or editing one user. Each static Show method builds a window around a
 * UserViewModel, shows it modally, and returns that view model only when DialogResult is true. A
 * static list tracks loaded windows so CloseOpenedInstances can shut them all.
 * PasswordBox.Password cannot be bound, so the handlers copy passwords to the view model by hand
 * and toggle the error borders. Every user interaction calls _resetTimeOutAction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NormeRex.PlugIns.Interfaces.Security;

namespace UserManagementLibrary
{
    partial class UserDetailsWindow
    {
        /// <summary>
        /// Shared across all dialogs. Windows are added on Loaded and removed on Closed, so a
        /// window that was built but never loaded is not listed.
        /// </summary>
        private static readonly List<UserDetailsWindow> _openedInstances = new List<UserDetailsWindow>();
        private readonly Action _resetTimeOutAction;

        private UserDetailsWindow(Action resetTimeOutAction)
        {
            InitializeComponent();

            if (resetTimeOutAction == null)
            {
                throw new ArgumentNullException("resetTimeOutAction", "This parameter is required");
            }
            _resetTimeOutAction = resetTimeOutAction;
            // Removing the window on Closed is what lets CloseOpenedInstances' loop advance; each
            // Close drops the first entry.
            Closed += (sender, args) => _openedInstances.Remove(this);
        }

        public static ViewModels.UserViewModel ShowAddUserDialog(ISecurityOptions securityOptions, bool passwordManagement, IEnumerable<string> usedNames,
            IAuthorisation groupManagement, Action resetTimeOutAction, bool isEditorSystemAdministrator)
        {
            var dlg = new UserDetailsWindow(resetTimeOutAction)
            {
                DataContext = new ViewModels.UserViewModel(securityOptions, passwordManagement, usedNames, groupManagement, isEditorSystemAdministrator)
            };
            var res = dlg.ShowDialog();
            // A false or null ShowDialog result, from Cancel or closing the window, gives null.
            return res.GetValueOrDefault() ? (ViewModels.UserViewModel)dlg.DataContext : null;
        }

        public static ViewModels.UserViewModel ShowModifyUserDialog(ISecurityOptions securityOptions, bool passwordManagement,
                                                                                                            bool isWindowsUser, IUserSettings user,
                                                                                                            IAuthorisation groupManagement, Action resetTimeOutAction,
                                                                                                            bool isEditorSystemAdministrator)
        {
            var dlg = new UserDetailsWindow(resetTimeOutAction)
            {
                DataContext = new ViewModels.UserViewModel(securityOptions, passwordManagement, user, isWindowsUser, groupManagement, isEditorSystemAdministrator),
            };
            // The name cannot change while editing, which matches UpdateUser finding the user by
            // name.
            dlg.UserNameTextBox.IsEnabled = false;

            // For a Windows user, the full name and the lock and enable panels are not editable
            // here.
            if (isWindowsUser)
            {
                dlg.FullNameTextBox.IsEnabled = false;
                dlg.UserLockSettingPanel.Visibility = Visibility.Collapsed;
                dlg.UserAbilitySettingPanel.Visibility = Visibility.Collapsed;
            }

            var res = dlg.ShowDialog();
            return res.GetValueOrDefault() ? (ViewModels.UserViewModel)dlg.DataContext : null;
        }

        public static void CloseOpenedInstances()
        {
            while (_openedInstances.Any())
            {
                _openedInstances.First().Close();
            }
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            _openedInstances.Add(this);
            // Both boxes start with the same stored password, so the retype border starts hidden.
            PasswordMainBox.Password = GetViewModel().Password;
            // The view model's indexer returns null for "Password" when it has no error, which
            // hides the border.
            UpdateErrorBorderState(PasswordMainBorder, () => GetViewModel()["Password"] == null);
            PasswordRetypeBox.Password = GetViewModel().Password;
            UpdateErrorBorderState(PasswordRetypeBorder, () => PasswordMainBox.Password == PasswordRetypeBox.Password);
            OnValidationTextChanged(sender, e);
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            _resetTimeOutAction();
            if (!ValidateModel())
            {
                ErrorTextBlock.Visibility = Visibility.Visible;
                return;
            }
            // Setting DialogResult closes the window and makes ShowDialog return true; on failure
            // the window stays open with the error shown.
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            _resetTimeOutAction();
            DialogResult = false;
        }

        private bool ValidateModel()
        {
            // The view model's error takes priority. The mismatch check runs only when it reports
            // none, for example main "abc" and retype "abd" give "Passwords do not match".
            var error = GetViewModel().Error;
            if (error == null)
            {
                error = PasswordMainBox.Password != PasswordRetypeBox.Password ? "Passwords do not match" : null;
            }
            ErrorTextBlock.Text = error;
            return error == null;
        }

        private void OnValidationTextChanged(object sender, RoutedEventArgs e)
        {
            _resetTimeOutAction();
            // Any edit hides the stale message until the next OK press validates again.
            ErrorTextBlock.Visibility = Visibility.Hidden;
        }

        private ViewModels.UserViewModel GetViewModel()
        {
            return (ViewModels.UserViewModel)DataContext;
        }

        private void OnPasswordBoxPasswordChanged(object sender, RoutedEventArgs e)
        {
            _resetTimeOutAction();
            // Only the main box is pushed to the view model; the retype box is only compared
            // against it.
            GetViewModel().Password = PasswordMainBox.Password;
            UpdateErrorBorderState(PasswordMainBorder, () => GetViewModel()["Password"] == null);
            UpdateErrorBorderState(PasswordRetypeBorder, () => PasswordMainBox.Password == PasswordRetypeBox.Password);
            OnValidationTextChanged(sender, e);
        }

        private void OnConfirmBoxPasswordChanged(object sender, RoutedEventArgs e)
        {
            _resetTimeOutAction();
            UpdateErrorBorderState(PasswordRetypeBorder, () => PasswordMainBox.Password == PasswordRetypeBox.Password);
            OnValidationTextChanged(sender, e);
        }

        private void UpdateErrorBorderState(Border border, Func<bool> predicate)
        {
            // A true predicate means the field is valid, so the red border is hidden.
            border.Visibility = predicate() ? Visibility.Hidden : Visibility.Visible;
        }

        private void LevelComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Changing the level only counts as activity; the selection reaches the model through
            // binding, not here.
            _resetTimeOutAction();
        }

        private void CheckBox_OnClick(object sender, RoutedEventArgs e)
        {
            _resetTimeOutAction();
        }
    }
}
