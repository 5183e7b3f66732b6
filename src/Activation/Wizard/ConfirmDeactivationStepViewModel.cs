/*
 * Shows the current license owner's email and locally deactivates the license when the confirm
 * command runs. The constructor reads the license details once. The command's handler asks
 * licensing to deactivate, which reports failure as a message string rather than an exception. On
 * failure the step shows the error and reports a failed state change. On success it reports
 * success and asks the wizard to close. Closing the wizard is refused with a message box until
 * IsConfirmed is true.
 */
using GalaSoft.MvvmLight.Command;
using NormeRex.Desktop.Licensing.Common;
using NormeRex.Desktop.Licensing.UI.ViewModels;
using NormeRex.PlugIns.Logging;
using System.Windows;

namespace Activation.Wizard
{
    internal class ConfirmDeactivationStepViewModel : WizardStepViewModelBase
    {
        private string _ownerEmail;
        private bool _isConfirmed;
        private RelayCommand _confirmCommand;

        private bool _hasError;
        private string _errorMessage;

        public ConfirmDeactivationStepViewModel(IClientLicensing licencing, ILog logger)
            : base(licencing, logger)
        {
            var validationDetails = licencing.GetCurrentLicenseDetails();

            // The setter raises no property-changed event, so this value is meant to be fixed at
            // construction.
            OwnerEmail = validationDetails.Email;

            ConfirmCommand = new RelayCommand(HandleConfirmCommand);
        }

        public string OwnerEmail
        {
            get => _ownerEmail;
            private set => _ownerEmail = value;
        }

        public bool IsConfirmed
        {
            get => _isConfirmed;
            set
            {
                if (_isConfirmed == value) { return; }
                _isConfirmed = value;
                RaisePropertyChanged();
            }
        }

        public RelayCommand ConfirmCommand
        {
            get => _confirmCommand;
            private set => _confirmCommand = value;
        }

        public bool HasError
        {
            get => _hasError;
            private set
            {
                if (_hasError == value) { return; }
                _hasError = value;
                RaisePropertyChanged();
            }
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            private set
            {
                if (_errorMessage == value) { return; }
                _errorMessage = value;
                RaisePropertyChanged();
            }
        }

        private void HandleConfirmCommand()
        {
            // A null or empty string means success; any other text is the error message to show.
            var exception = _licensing.DeactivateLicenseLocally();

            if (!string.IsNullOrEmpty(exception))
            {
                HasError = true;
                ErrorMessage = exception;
                // Returns without closing, so the user stays on this step and sees ErrorMessage.
                RaiseActivationStateUpdated(false);
                return;
            }

            // Success is reported before closing so listeners see the new activation state first.
            RaiseActivationStateUpdated(true);
            RaiseClosing();
        }

        public override bool ConfirmWizardClosing()
        {
            // Nothing in this class sets IsConfirmed; it is expected to come from the view through
            // its public setter.
            if (!IsConfirmed)
            {
                // The application name is used as the message box title.
                var appName = _licensing.GetCurrentLicenseDetails().ApplicationName;
                MessageBox.Show("Please follow the instructions to finish the Wizard or go back to access the deactivation link.", appName);
                return false;
            }

            return true;
        }
    }
}
