/*
 * Code-behind for a security options dialog bound to a SecuritySettingsViewModel. Numeric text
 * boxes accept digits only. Typed text is checked in PreviewTextInput and pasted text in the
 * Pasting handler, and both use the same pattern. OK and Cancel set DialogResult, which closes the
 * dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;
using App.Archiving;
using NormeRex.Security.Common.UI.Helpers;

namespace NormeRex.Security.UserManagement
{
    /// <summary>
    /// Interaction logic for SecurityOptionsWindow.xaml
    /// </summary>
    public partial class SecurityOptionsWindow
    {
        #region Constructors

        public SecurityOptionsWindow()
        {
            InitializeComponent();
        }

        #endregion
        #region Private Members

        private SecuritySettingsViewModel ViewModel
        {
            get
            {
                return (SecuritySettingsViewModel)DataContext;
            }
        }

        #endregion

        #region Private Methods

        private void NumericTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled to true swallows the input: typing "7" passes, while "-" or "."
            // never reaches the text box.
            e.Handled = !IsMatch(e.Text);
        }

        private static bool IsMatch(string text)
        {
            // The pattern needs at least one digit and nothing else, so an empty string fails. It
            // checks only the incoming chunk, not the text that results.
            Regex regex = new Regex("^[0-9]+$");
            return regex.IsMatch(text);
        }

        private void NumericTextBox_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            // Non-string data is cancelled outright. A string paste is cancelled unless it is all
            // digits, so "123" pastes while "12a" is rejected as a whole.
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                if (!IsMatch((String)e.DataObject.GetData(typeof(string))))
                    e.CancelCommand();
            }
            else
            {
                e.CancelCommand();
            }
        }

        #endregion

        #region Event Handlers

        private void OnOkButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        #endregion

    }
}
