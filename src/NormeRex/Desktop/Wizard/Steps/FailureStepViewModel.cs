/*
 * Wizard step that shows an error or informational message when a wizard flow fails. Only the Back
 * and Cancel buttons are offered. Init copies ErrorDetails into the display properties. These
 * properties raise no change notification, so they should be set before the view reads them.
 * Cancel closes the wizard by passing false to the base closing call, and the check-online command
 * shows a fixed message box.
 */
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.Dialogs;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Desktop;
using System;
using System.Windows;

namespace NormeRex.Desktop.Wizard.Steps
{
    public class FailureStepViewModel : WizardStepViewModelBase, IFailureStep
    {
        private RichTextMessage m_errorMessage;
        private bool m_showPrompt;
        private bool m_canCheckOnline;

        private readonly RelayCommand m_checkOnlineCommand;
        /// <summary>
        /// Stays Error until Init picks a type.
        /// </summary>
        private NotificationPanelType m_type = NotificationPanelType.Error;

        public FailureStepViewModel(IDependencyContainer container) : base(container)
        {
            IsBackButtonAvailable = true;
            IsNextButtonAvailable = false;
            IsCancelButtonAvailable = true;
            IsFinishButtonAvailable = false;

            // The command is enabled only while CanCheckOnline is true.
            m_checkOnlineCommand = new RelayCommand(CheckOnline, CanExecuteCheckOnline);
            CancelCommand = new RelayCommand(Cancel);
        }

        /// <summary>
        /// Resolved from the container on each access, not cached.
        /// </summary>
        private IMessageBoxManager MessageBoxManager => Container.Resolve<IMessageBoxManager>();

        public RichTextMessage ErrorMessage
        {
            get { return m_errorMessage; }
            private set { m_errorMessage = value; }
        }

        public NotificationPanelType Type
        {
            get { return m_type; }
            private set { m_type = value; }
        }

        public bool ShowPrompt
        {
            get { return m_showPrompt; }
            private set { m_showPrompt = value; }
        }

        public bool CanCheckOnline
        {
            get { return m_canCheckOnline; }
            private set { m_canCheckOnline = value; }
        }


        public RelayCommand CheckOnlineCommand
        {
            get { return m_checkOnlineCommand; }
        }

        private void CheckOnline()
        {
            // Shows a fixed informational message with an OK button. No lookup is performed.
            MessageBoxManager.Show("No new import methods found. Please contact support@labsoftware.example for assistance with importing your data.",
                                   "Import Wizard",
                                   MessageBoxButton.OK,
                                   MessageBoxImage.Information);
        }

        public virtual void Init(ErrorDetails errorDetails)
        {
            ErrorMessage = errorDetails.Message;
            // Informational details use the Information panel. All other details use the Error
            // panel.
            Type = errorDetails.IsInformational ? NotificationPanelType.Information : NotificationPanelType.Error;
            // The details carry "hide" flags, so each one is inverted. For example, HideFixPrompt
            // = true gives ShowPrompt = false.
            ShowPrompt = !errorDetails.HideFixPrompt;
            CanCheckOnline = !errorDetails.HideOnlineButton;
        }

        private void Cancel()
        {
            RaiseClosing(false);
        }

        private bool CanExecuteCheckOnline()
        {
            return CanCheckOnline;
        }
    }
}
