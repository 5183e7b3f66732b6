using GalaSoft.MvvmLight.Command;
using NormeRex.Desktop.Licensing.Common;

namespace NormeRex.Desktop.Licensing.UI.ViewModels
{
    /// <summary>
    /// View model of a wizard step, responsible for choosen license type.
    /// </summary>
    internal class LicenseTypeSelectionStepViewModel : WizardStepViewModelBase
    {
        /// <summary>
        /// Command responsible for navigation into Serial License Activation Step.
        /// </summary>
        public RelayCommand NavigateSerialLicenseActivationCommand { get; private set; }

        /// <summary>
        /// Command responsible for navigation into Subscription License Activation Step.
        /// </summary>
        public RelayCommand NavigateSubscriptionLicenseActivationCommand { get; private set; }

        #region Constructors

        /// <summary>
        /// Default paramless constructor, for xaml design purpose.
        /// </summary>
        public LicenseTypeSelectionStepViewModel() {}

        public LicenseTypeSelectionStepViewModel(IClientLicensing licensing) : base(licensing)
        {
            NavigateSerialLicenseActivationCommand = new RelayCommand(NavigateSerialLicenseActivationCommandExecute);
            NavigateSubscriptionLicenseActivationCommand =
                new RelayCommand(NavigateSubscriptionLicenseActivationCommandExecute);
        }

        #endregion Constructors

        private void NavigateSubscriptionLicenseActivationCommandExecute()
        {
            RaiseNavigatingTo(new SubscriptionLicenseActivationStepViewModel(_licensing));
        }

        private void NavigateSerialLicenseActivationCommandExecute()
        {
            RaiseNavigatingTo(new SerialLicenseActivationTypeSelectionStepViewModel(_licensing));
        }

        /// <summary>
        /// Back is always disabled because this is the wizard's first page.
        /// </summary>
        protected override bool BackCommandCanExecute()
        {
            return false;
        }
    }
}
