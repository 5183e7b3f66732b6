/*
 * Lets the user type a license key and activate with it offline. The Activate command rejects an
 * empty key, passes any other key to TryActivateManually, and treats a non-null result as an error
 * message to show. Success reports true and moves on to the result step. Editing the key clears
 * the failure flag.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using JetBrains.Annotations;

using NormeRex.Desktop.Licensing.Common;
using NormeRex.Desktop.Licensing.UI.ViewModels;
using NormeRex.PlugIns.Logging;

namespace Activation.Wizard
{
    internal class ManualActivationStepViewModel : WizardStepViewModelBase
    {
        private string _licenseKey;
        private bool _isFail;
        private string _errorMessage;
        private bool _isBackAllowed;
        private RelayCommand _activateCommand;

        public ManualActivationStepViewModel(
            [NotNull] IClientLicensing licensing,
            [NotNull] ILog log,
            bool isBackAllowedNow = false)
            : base(licensing, log)
        {
            // Inverted on purpose: the default false makes IsBackAllowed true, and true disables
            // it.
            IsBackAllowed = !isBackAllowedNow;

            ActivateCommand = new RelayCommand(OnActivate);
        }

        #region Bindable Properties

        [CanBeNull]
        public string LicenseKey
        {
            get => _licenseKey;
            set
            {
                if (Equals(_licenseKey, value))
                    return;

                _licenseKey = value;
                RaisePropertyChanged(nameof(LicenseKey));

                // Any edit hides the failure state until the next attempt, while ErrorMessage
                // keeps its last text.
                IsFail = false;
            }
        }

        public bool IsFail
        {
            get => _isFail;
            private set
            {
                if (_isFail == value)
                    return;

                _isFail = value;
                RaisePropertyChanged(nameof(IsFail));
            }
        }

        [CanBeNull]
        public string ErrorMessage
        {
            get => _errorMessage;
            private set
            {
                if (Equals(_errorMessage, value))
                    return;

                _errorMessage = value;
                RaisePropertyChanged(nameof(ErrorMessage));
            }
        }

        public bool IsBackAllowed
        {
            get => _isBackAllowed;
            // No change notification is raised; the value is set only in the constructor.
            private set => _isBackAllowed = value;
        }

        public RelayCommand ActivateCommand
        {
            get => _activateCommand;
            private set => _activateCommand = value;
        }

        #endregion

        private void OnActivate()
        {
            // Null or empty stops here, but a whitespace-only key still goes to the licensing
            // call.
            if (string.IsNullOrEmpty(LicenseKey))
            {
                ErrorMessage = "Please enter the license key to activate the license";
                IsFail = true;
                RaiseActivationStateUpdated(false);
                return;
            }

            // A null return means activation succeeded; any other string is the error text shown
            // to the user.
            var error = _licensing.TryActivateManually(LicenseKey);
            if (error != null)
            {
                ErrorMessage = error;
                IsFail = true;
                RaiseActivationStateUpdated(false);
                return;
            }

            RaiseActivationStateUpdated(true);
            RaiseNavigatingTo(ActivationResultViewModel.Create(Log));
        }
    }
}
