/*
 * A wizard step where the user types a license key and activates it through the licensing service.
 * The view binds to LicenseKey, ErrorMessage and IsFail, and ActivateCommand runs the attempt.
 * Each attempt reports its outcome through RaiseActivationStateUpdated. On success the step moves
 * to a finish step; on failure it stays put and shows the error text.
 */
namespace NormeRex.Desktop.Licensing.UI.ViewModels
{
    using GalaSoft.MvvmLight.Command;

    using NormeRex.Desktop.Licensing.Common;

    internal class ManualLicenseActivationStepViewModel : WizardStepViewModelBase
    {
        #region

        private string _licenseKey;
        private bool _isFail;
        private string _errorMessage;

        #endregion

        #region Properties

        public string LicenseKey
        {
            get { return _licenseKey; }
            set
            {
                if (_licenseKey == value)
                {
                    return;
                }
                
                _licenseKey = value;
                RaisePropertyChanged(() => LicenseKey);

                // Any edit to the key resets the failure flag, so an old error no longer counts as
                // current; the equality check above means assigning the same key leaves it set.
                IsFail = false;
            }
        }

        public bool IsFail
        {
            get { return _isFail; }
            private set
            {
                if (_isFail == value)
                {
                    return;
                }

                _isFail = value;
                RaisePropertyChanged(() => IsFail);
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
                RaisePropertyChanged(() => ErrorMessage);
            }
        }

        public bool IsBackAllowed { get; private set; }
        #endregion

        #region Commands

        public RelayCommand ActivateCommand { get; private set; }
        #endregion

        #region Constructors and Destructor

        public ManualLicenseActivationStepViewModel(IClientLicensing licensing, bool disableBackButton = false)
            : base(licensing)
        {
            // Back navigation is allowed unless the caller passes true; the value is set once here
            // and no change notification is raised for it.
            IsBackAllowed = !disableBackButton;
            ActivateCommand = new RelayCommand(ActivateCommandExecute);
        }

        #endregion

        #region Implementation

        private void ActivateCommandExecute()
        {
            // A null or empty key fails here without calling the licensing service.
            if (string.IsNullOrEmpty(LicenseKey))
            {
                ErrorMessage = "Please enter the license key to activate the license";
                IsFail = true;

                RaiseActivationStateUpdated(false);
                return;
            }

            string activationResult = _licensing.TryActivateManually(LicenseKey);
            // A null result counts as success, and any other string is shown to the user as the
            // error message.
            if (activationResult != null)
            {
                ErrorMessage = activationResult;
                IsFail = true;

                RaiseActivationStateUpdated(false);
                return;
            }

            // The success state is reported before navigating, so listeners see it before the
            // finish step appears.
            RaiseActivationStateUpdated(true);
            RaiseNavigatingTo(FinishStepViewModel.SuccessfulActivation());
        }
        #endregion
    }
}
