/*
 * Code-behind for a modal dialog that edits groups through a GroupManagementViewModel, which the
 * caller passes in and which becomes the DataContext. Cancel asks the view model to reset and then
 * closes the dialog with false. OK asks the view model to save: if Save returns a message, the
 * message is shown and the dialog stays open; otherwise it closes with true. Double-clicking a
 * group list item runs the view model's EditCommand, but only when that command can execute.
 */
using System;
using GalaSoft.MvvmLight.Threading;
using NormeRex.Desktop.Controls;
using NormeRex.PlugIns.Desktop;
using NormeRex.Security.Common.UI.Helpers;
using NormeRex.Security.Data.Models;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Archiving
{
    /// <summary>
    /// Interaction logic for GroupManagementWindow.xaml
    /// </summary>
    internal partial class GroupManagementWindow : MonitoredWindow
    {
        #region Fields
        private readonly GroupManagementViewModel _viewModel;
        #endregion
        
        #region Constructors
        public GroupManagementWindow(GroupManagementViewModel viewModel)
        {
            // The null check runs before InitializeComponent, so the window is never built without
            // a view model behind its bindings.
            if (viewModel == null)
            {
                throw new ArgumentNullException("viewModel");
            }
            
            _viewModel = viewModel;
            
            this.InitializeComponent();
            this.DataContext = viewModel;
            ControlBox.SetHasMaximizeButton(this, true);
            ControlBox.SetHasMinimizeButton(this, false);
        }
        #endregion

        #region Private Members
        private GroupManagementViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }
        }
        #endregion

        #region Dialog Events
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Reset runs before DialogResult is set because setting DialogResult on a modal window
            // closes it at once.
            _viewModel.Reset();
            DialogResult = false;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            string message = _viewModel.Save();

            // A non-null string from Save means the save was rejected; returning without setting
            // DialogResult keeps the dialog open so the user can correct the input.
            if (message != null)
            {
                MessageBoxResult result = MessageBox.Show(message, "Validation Error", MessageBoxButton.OK);
                return;
            }
            
            DialogResult = true;
        }

        private void GroupListItem_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            // CanExecute is checked first so a double-click does nothing while the command is
            // disabled, rather than running it anyway.
            if (_viewModel.EditCommand.CanExecute(null))
            {
                _viewModel.EditCommand.Execute(null);
            }
        }
        #endregion
    }
}
