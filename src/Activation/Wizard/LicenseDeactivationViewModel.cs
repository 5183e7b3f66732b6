/*
 * Offers deactivation of the current license and hands the work to a deactivation step. The
 * constructor reads the licensing service once. Whether internet access is disabled decides both
 * whether the online option is offered and its initial setting, and the current license details
 * supply the owner and support email addresses. Executing the deactivate command passes the user's
 * current online choice to a new step and raises navigation to it.
 */
using GalaSoft.MvvmLight.Command;
using NormeRex.Desktop.Licensing.Common;
using NormeRex.PlugIns.Logging;
using NormeRex.Desktop.Licensing.UI.ViewModels;

namespace Activation.Wizard
{
    internal class LicenseDeactivationViewModel : WizardStepViewModelBase 
    {
        public LicenseDeactivationViewModel(IClientLicensing licensing, ILog log) : base(licensing, log)
        {
            this.DeactivateCommand = new RelayCommand(this.DoDeactivate, false);

            // With internet access disabled, both flags start false, so the online option is
            // offered switched off.
            CanUseInternetConnection = !licensing.DisableInternetAccess;
            UseInternetConnection = this.CanUseInternetConnection;

            var details = licensing.GetCurrentLicenseDetails();
            this.OwnerEmailAddress = details.Email;
            this.SupportEmailAddress = details.SupportEmail;
        }

        #region Properties

        private string _errorMessage;
        public string ErrorMessage
        {
            get { return this._errorMessage; }
            private set
            {
                // Setters that raise notifications compare first, so assigning the same value
                // raises nothing.
                if (this._errorMessage == value) return;
                this._errorMessage = value;

                this.RaisePropertyChanged(nameof(ErrorMessage));
            }
        }

        private bool _useInternetConnection;
        public bool UseInternetConnection
        {
            get { return this._useInternetConnection; }
            set
            {
                if (this._useInternetConnection == value) return;
                this._useInternetConnection = value;

                this.RaisePropertyChanged(nameof(UseInternetConnection));
            }
        }

        private bool _canUseInternetConnection;
        public bool CanUseInternetConnection
        {
            get { return this._canUseInternetConnection; }
            private set
            {
                if (this._canUseInternetConnection == value) return;
                this._canUseInternetConnection = value;

                this.RaisePropertyChanged(nameof(this.CanUseInternetConnection));
            }
        }

        /// <summary>
        /// The email properties are assigned only in the constructor and raise no change
        /// notification.
        /// </summary>
        private string _ownerEmailAddress;
        public string OwnerEmailAddress
        {
            get { return this._ownerEmailAddress; }
            private set { this._ownerEmailAddress = value; }
        }

        private string _supportEmailAddress;
        public string SupportEmailAddress
        {
            get { return this._supportEmailAddress; }
            private set { this._supportEmailAddress = value; }
        }

        private RelayCommand _deactivateCommand;
        public RelayCommand DeactivateCommand
        {
            get { return this._deactivateCommand; }
            private set { this._deactivateCommand = value; }
        }

        #endregion

        #region Methods

        private void DoDeactivate()
        {
            // The flag is read when the command executes, so the next step receives any toggle the
            // user made after construction.
            var vm = new DeactivationStep(this._licensing, this.Log, UseInternetConnection);
            base.RaiseNavigatingTo(vm);
        }

        #endregion
    }
}
