/*
 * First deactivation step, where the user picks whether deactivation goes through the server or an
 * offline link. The internet option is offered only when licensing.DisableInternetAccess is false,
 * and in that case it starts selected. DeactivateCommand hands the current choice to a new
 * PrepareDeactivationStepViewModel and navigates to it. The owner and support emails are copied
 * from the license details once, at construction.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NormeRex.Desktop.Licensing.Common;

namespace NormeRex.Desktop.Licensing.UI.ViewModels
{
    internal class DeactivationStepViewModel: WizardStepViewModelBase
    {
        private string _errorMessage;
        private bool _useInternetConnection;
        private bool _canUseInternetConnection;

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

        /// <summary>
        /// Bound two-way from the view; its value at the moment DeactivateCommand runs is the one
        /// passed on.
        /// </summary>
        public bool UseInternetConnection
        {
            get { return _useInternetConnection; }
            set
            {
                if (_useInternetConnection == value)
                {
                    return;
                }

                _useInternetConnection = value;
                RaisePropertyChanged("UseInternetConnection");
            }
        }

        public bool CanUseInternetConnection
        {
            get { return _canUseInternetConnection; }
            private set
            {
                if (_canUseInternetConnection == value)
                {
                    return;
                }

                _canUseInternetConnection = value;
                RaisePropertyChanged("CanUseInternetConnection");
            }
        }

        public string OwnerEmailAddress { get; private set; }

        public string SupportEmailAddress { get; private set; }

        public RelayCommand DeactivateCommand { get; private set; }

        public DeactivationStepViewModel(IClientLicensing licensing)
            : base(licensing)
        {
            DeactivateCommand = new RelayCommand(DeactivateCommandExecute);
            CanUseInternetConnection = !licensing.DisableInternetAccess;
            // Set after CanUseInternetConnection so that, when internet access is disabled, the
            // choice starts as false instead of preselecting an option that can't be used.
            UseInternetConnection = CanUseInternetConnection;

            LicenseDetails details = licensing.GetCurrentLicenseDetails();
            OwnerEmailAddress = details.Email;
            SupportEmailAddress = details.SupportEmail;
        }

        private void DeactivateCommandExecute()
        {
            // A fresh step is created on every execution, so going back and choosing again passes
            // on the new choice.
            var step = new PrepareDeactivationStepViewModel(_licensing, UseInternetConnection);
            RaiseNavigatingTo(step);
        }
    }
}
