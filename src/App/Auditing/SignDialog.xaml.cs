using System.Collections.Generic;
using System.Windows;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Notifications;
using NormeRex.Security.Data.Models;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.Security;

namespace App.Auditing
{
    /// <summary>
    /// Interaction logic for SignDialog.xaml
    /// </summary>
    internal partial class SignDialogWindow : MonitoredWindow
    {
        /// <summary>
        /// Initializes a new instance of <see cref="SignDialogWindow"/>.
        /// </summary>
        public SignDialogWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The view model.
        /// </summary>
        private SignDialogViewModel ViewModel => (SignDialogViewModel) DataContext;

        /// <summary>
        /// The chosen signing reason.
        /// </summary>
        public ElectronicSignatureDefinitionsReason SignReason => ViewModel.SelectedReason;

        /// <summary>
        /// Whether the document should be saved.
        /// </summary>
        public bool ShouldSaveDocument => ViewModel.ShouldSaveDocument;

        /// <summary>
        /// The security manager.
        /// </summary>
        private ISecurityManagerClient Security => Container.Resolve<ISecurityManagerClient>();

        /// <summary>
        /// Prepares the view for use.
        /// </summary>
        /// <param name="reasons">The available signing reasons.</param>
        /// <param name="saveOption">Whether the save option should be available to the user.</param>
        /// <param name="shouldSaveDocument">Whether the default state should be selected.</param>
        /// <param name="shouldEnableSaveOption">Whether the save option should be enabled.</param>
        /// <param name="documentName">The name of the document.</param>
        public void Configure(IEnumerable<ElectronicSignatureDefinitionsReason> reasons, bool saveOption,
                              bool shouldSaveDocument, bool shouldEnableSaveOption, string documentName)
        {
            ViewModel.Configure(reasons, saveOption, shouldSaveDocument, shouldEnableSaveOption, documentName);
        }

        /// <summary>
        /// Called when the sign button is clicked.
        /// </summary>
        /// <param name="sender">The sender element.</param>
        /// <param name="e">The event data.</param>
        private void SignButton_OnClick(object sender, RoutedEventArgs e)
        {
            // With no reason selected, for example when the configured list was empty, the click
            // does nothing: no authentication, no audit entry and no message.
            if (ViewModel.SelectedReason == null)
                return;

            // If the security manager cannot be resolved, the null result compares unequal to
            // true, so the attempt counts as failed instead of throwing.
            var authenticated = Security?.Authenticate(ViewModel.UserName, passwordInput.Password) == true;

            if (authenticated)
            {
                // Setting DialogResult closes the modal dialog; the caller then reads SignReason
                // and ShouldSaveDocument.
                DialogResult = true;
                return;
            }

            // Only failed attempts are written to the audit trail here; successful ones are left
            // to the caller.
            Security?.AddAuditTrailEntryOperation("Electronic Signature", "Sign attempt failed. Invalid credentials.");
            // The dialog stays open after a failure so the user can retry or cancel.
            var _ = MessageBoxManager.Show("Invalid credentials. The document was not signed.", "NormeRex Desktop",
                                           MessageBoxButton.OK, MessageBoxImage.Hand, null);
        }

        /// <summary>
        /// Called when the dialog is loaded. Performs post loading work.
        /// </summary>
        /// <param name="sender">The sender element.</param>
        /// <param name="e">The event data.</param>
        private void SignDialog_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Focus is set in Loaded because the text box cannot take focus before the window is
            // shown.
            var _ = userNameBox.Focus();
        }
    }
}
