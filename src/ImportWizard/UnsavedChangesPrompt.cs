/*
 * Asks the user what to do with unsaved changes when the application closes and turns the answer
 * into ExportOptions. AskUser picks the message from the view model's state and the user's
 * permissions. ShowMessage appends a hint for the buttons and shows the box unless the session is
 * anonymous. ToExportOptions then maps the result.
 */
namespace ImportWizard
{
    using System;
    using System.Windows;
    using NormeRex.PlugIns.Desktop;
    using NormeRex.Desktop.Analysis.Core;
    using NormeRex.Desktop.Security;

    internal class UnsavedChangesPrompt
    {
        private const string SaveChangesMessage = "There are changes that have not yet been saved, would you like to save the changes now before exiting? ";
        private const string ProtocolChangesLostMessage = "You’ve made some changes to the protocol configuration without performing any calculations. Saving changes to the loaded protocol is disabled; exiting now will lose your settings. Are you sure that you want to exit?";
        private const string NoSavePermissionMessage = "You've got some unsaved changes but you do not have permission to perform save operation.";
        private const string YesNoCancelHint = "Please select:\r\n\r\nYes - to save the changes.\r\nNo - to discard changes.\r\nCancel - to keep this application open.";
        private const string OkCancelHint = "Please select:\r\n\r\nOK - to close and discard all unsaved changes.\r\nCancel - to keep this application open.";
        private const string Caption = "Unsaved Changes";
        /// <summary>
        /// The view model supplies the edit, protocol and save-permission state that AskUser reads.
        /// </summary>
        private readonly AnalysisViewModel versionViewModel;
        private readonly ISecurityManagerClient securityManager;
        private readonly IMessageBoxManager messageBoxManager;
        private readonly IMainWindow owner;

        public UnsavedChangesPrompt(AnalysisViewModel versionViewModel, ISecurityManagerClient securityManager, IMessageBoxManager messageBoxManager, IMainWindow owner)
        {
            this.versionViewModel = versionViewModel
                                    ?? throw new ArgumentNullException(nameof(versionViewModel));
            this.securityManager = securityManager
                                   ?? throw new ArgumentNullException(nameof(securityManager));
            this.messageBoxManager = messageBoxManager
                                     ?? throw new ArgumentNullException(nameof(messageBoxManager));
            this.owner = owner
                         ?? throw new ArgumentNullException(nameof(owner));
        }

        private AnalysisViewModel VersionViewModel => versionViewModel;
        private ISecurityManagerClient SecurityManager => securityManager;
        private IMessageBoxManager MessageBoxManager => messageBoxManager;
        private IMainWindow Owner => owner;

        public ExportOptions ConfirmClose()
        {
            var result = AskUser();
            return ToExportOptions(result);
        }

        private MessageBoxResult AskUser()
        {
            // No prompt, and result OK, when nothing is edited or when security is enabled but no
            // user is logged in; && binds tighter than ||.
            if (!VersionViewModel.IsEdited || SecurityManager.IsEnabled && SecurityManager.LoggedInUserName == null)
            {
                return MessageBoxResult.OK;
            }

            // A protocol opened without saving changes to it warns that settings will be lost and
            // offers only OK or Cancel.
            if (VersionViewModel.IsOpenedAsProtocol)
            {
                if (!VersionViewModel.SaveChangesToProtocol)
                {
                    return ShowMessage(ProtocolChangesLostMessage, MessageBoxButton.OKCancel);
                }
            }

            // Otherwise users who can save choose Yes, No or Cancel, and users who cannot are told
            // so and offered OK or Cancel.
            return VersionViewModel.CanPerformSave
                       ? ShowMessage(SaveChangesMessage, MessageBoxButton.YesNoCancel)
                       : ShowMessage(NoSavePermissionMessage, MessageBoxButton.OKCancel);
        }

        private MessageBoxResult ShowMessage(string message, MessageBoxButton buttons)
        {
            var hint = GetButtonsHint(buttons);
            // Buttons other than OKCancel and YesNoCancel get no hint and the message stays as is.
            if (!string.IsNullOrEmpty(hint))
            {
                message = $"{message}{Environment.NewLine}{hint}";
            }

            // An anonymous session never sees the box and counts as OK. Owner becomes the parent
            // window only if it is a Window; otherwise the cast gives null.
            return SecurityManager.IsLoggedInAnonymous
                       ? MessageBoxResult.OK
                       : MessageBoxManager.Show(
                           message,
                           Caption,
                           buttons,
                           MessageBoxImage.Exclamation,
                           Owner as Window);
        }

        private string GetButtonsHint(MessageBoxButton buttons)
        {
            switch (buttons)
            {
                case MessageBoxButton.OKCancel:
                    return OkCancelHint;

                case MessageBoxButton.YesNoCancel:
                    return YesNoCancelHint;

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Cancel gives None, Yes gives Option1 together with Option2, and every other result,
        /// including the OK returned without asking, gives Option1.
        /// </summary>
        private ExportOptions ToExportOptions(MessageBoxResult result)
        {
            switch (result)
            {
                case MessageBoxResult.Cancel:
                    return ExportOptions.None;

                case MessageBoxResult.Yes:
                    return ExportOptions.Option1 | ExportOptions.Option2;

                default:
                    return ExportOptions.Option1;
            }
        }
    }
}
