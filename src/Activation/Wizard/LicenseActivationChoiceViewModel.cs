/*
 * Offers the first choice between serial-number activation and subscription activation. Each of
 * the two commands builds a fresh next-step view model from the licensing service and log this
 * step holds, then raises navigation to it. The back command is never enabled from this step.
 */
using GalaSoft.MvvmLight.Command;
using NormeRex.Desktop.Licensing.Common;
using NormeRex.PlugIns.Logging;
using NormeRex.Desktop.Licensing.UI.ViewModels;

namespace Activation.Wizard
{
    internal class LicenseActivationChoiceViewModel : WizardStepViewModelBase
    {
        private RelayCommand _navigateSerialLicenseActivationCommand;
        private RelayCommand _navigateSubscriptionLicenseActivationCommand;

        public LicenseActivationChoiceViewModel(IClientLicensing licensing, ILog log) : base(licensing, log)
        {
            this.NavigateSerialLicenseActivationCommand = new RelayCommand(this.NavigateSerialLicenseActivation, false);
            this.NavigateSubscriptionLicenseActivationCommand = new RelayCommand(this.NavigateSubscriptionLicenseActivation, false);
        }

        #region Properties

        public RelayCommand NavigateSerialLicenseActivationCommand
        {
            get { return this._navigateSerialLicenseActivationCommand; }
            private set { this._navigateSerialLicenseActivationCommand = value; }
        }

        public RelayCommand NavigateSubscriptionLicenseActivationCommand
        {
            get { return this._navigateSubscriptionLicenseActivationCommand; }
            private set { this._navigateSubscriptionLicenseActivationCommand = value; }
        }

        #endregion

        #region Methods

        private void NavigateSubscriptionLicenseActivation()
        {
            // A new step is built on every execution, so nothing carries over between visits.
            this.RaiseNavigatingTo(new SubscriptionLoginStepViewModel(this._licensing, this.Log));
        }
        
        private void NavigateSerialLicenseActivation()
        {
            this.RaiseNavigatingTo(new ActivationMethodStep(this._licensing, this.Log));
        }

        /// <summary>
        /// Overrides the base check so back navigation is never available from this step.
        /// </summary>
        protected override bool BackCommandCanExecute()
        {
            return false;
        }
        
        #endregion
    }
}
