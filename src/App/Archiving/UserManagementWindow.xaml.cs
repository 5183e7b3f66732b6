/*
 * Code-behind for the modal user-management dialog, bound to a SecurityManagementViewModel that
 * the caller passes in. OK closes the dialog only when the view model confirms saving the changes.
 * Every close goes through OnClosing, including OK, Cancel and the title bar. OnClosing asks the
 * view model to confirm the close; once the close is confirmed, the view model may show a restart
 * notice.
 */
using System;
using GalaSoft.MvvmLight.Threading;
using NormeRex.Security.Common.UI.Helpers;
using System.Windows;
using System.Windows.Controls;

namespace App.Archiving
{
    /// <summary>
    /// Interaction logic for UserManagementWindow.xaml
    /// </summary>
    internal partial class UserManagementWindow
    {
        #region Constructors

        public UserManagementWindow(SecurityManagementViewModel viewModel)
        {
            InitializeComponent();
            // MvvmLight's DispatcherHelper.Initialize captures the dispatcher of the thread
            // building this window, so the view model's dispatcher helpers can marshal to it.
            DispatcherHelper.Initialize();
            DataContext = viewModel;
            ControlBox.SetHasMaximizeButton(this, true);
            ControlBox.SetHasMinimizeButton(this, false);
        }

        #endregion
        #region Private Members

        private SecurityManagementViewModel ViewModel
        {
            get
            {
                // The getter casts DataContext back to SecuritySettingsViewModel's sibling type
                // SecurityManagementViewModel, so replacing DataContext with any other type makes
                // the next handler throw InvalidCastException.
                return (SecurityManagementViewModel)this.DataContext;
            }
        }

        #endregion

        #region Event Handlers
        private void OnOKButtonClick(Object sender, RoutedEventArgs e)
        {
            if (ViewModel.ConfirmSaveChanges())
            {
                DialogResult = true;
            }
        }

        private void OnCancelButtonClick(Object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Setting DialogResult in the OK and Cancel handlers starts a close, so ConfirmClose
            // gates those paths too; when it returns false, the window stays open.
            e.Cancel = !ViewModel.ConfirmClose();
            if (!e.Cancel)
            {
                ViewModel.ShowRestartNoticeIfChanged();
            }

            base.OnClosing(e);
        }
        #endregion
    }
}
