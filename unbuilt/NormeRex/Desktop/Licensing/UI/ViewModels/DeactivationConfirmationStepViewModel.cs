/*
 * Wizard step that completes a deactivation by removing the license on this machine. The owner's
 * email is read once, at construction, for display. ConfirmCommand calls DeactivateLicenseLocally,
 * then either shows the returned error and stays on this step or reports success and raises the
 * closing request. ConfirmWizardClosing vetoes any other way of closing the wizard until
 * IsConfirmed has been set through its public setter.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NormeRex.Desktop.Licensing.Common;
using NormeRex.Desktop.Licensing.UI.Views;

namespace NormeRex.Desktop.Licensing.UI.ViewModels
{
    internal class DeactivationConfirmationStepViewModel : WizardStepViewModelBase
    {
        private bool _isConfirmed;
        private bool _hasError;
        private string _errorMessage;

        public string OwnerEmail { get; private set; }

        /// <summary>
        /// Public so the view can set it; nothing in this class sets it, and it only gates
        /// ConfirmWizardClosing.
        /// </summary>
        public bool IsConfirmed
        {
            get { return _isConfirmed; }
            set
            {
                if (_isConfirmed == value)
                {
                    return;
                }

                _isConfirmed = value;
                RaisePropertyChanged("IsConfirmed");
            }
        }

        public RelayCommand ConfirmCommand { get; private set; }

        public bool HasError
        {
            get { return _hasError; }
            private set
            {
                if (_hasError == value)
                {
                    return;
                }

                _hasError = value;
                RaisePropertyChanged("HasError");
            }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            private set
            {
                if (_errorMessage == value)
                {
                    return;
                }

                _errorMessage = value;
                RaisePropertyChanged("ErrorMessage");
            }
        }

        public DeactivationConfirmationStepViewModel(IClientLicensing licensing)
            : base(licensing)
        {
            LicenseDetails details = licensing.GetCurrentLicenseDetails();
            OwnerEmail = details.Email;

            ConfirmCommand = new RelayCommand(ConfirmCommandExcute);
        }

        private void ConfirmCommandExcute()
        {
            // A null or empty string means success; any other text is the error shown to the user.
            string error = _licensing.DeactivateLicenseLocally();
            if (!string.IsNullOrEmpty(error))
            {
                HasError = true;
                ErrorMessage = error;

                // Listeners are told about the failed attempt, and the early return keeps the
                // wizard on this step with the message visible.
                RaiseActivationStateUpdated(false);

                return;
            }

            // Success is reported before RaiseClosing, so listeners see the new activation state
            // before the closing request is raised.
            RaiseActivationStateUpdated(true);
            RaiseClosing();
        }

        public override bool ConfirmWizardClosing()
        {
            if (!IsConfirmed)
            {
                string name = _licensing.GetCurrentLicenseDetails().ApplicationName;
                MessageBoxWindow.ShowInfo(null,
                    "Please follow the instructions to finish the Wizard or go back to access the deactivation link.",
                    name);
                return false;
            }
            return true;
        }
    }
}
