/*
 * Wizard step for choosing how a serial license is activated. The constructor preselects serial
 * activation. NextCommand navigates to a serial activation step when IsSerialActivationSelected is
 * true and to a manual activation step otherwise, creating a fresh step each time.
 */
using GalaSoft.MvvmLight.Command;
using NormeRex.Desktop.Licensing.Common;

namespace NormeRex.Desktop.Licensing.UI.ViewModels
{
    /// <summary>
    /// View model of a wizard step, responsible for choosen serial activation type.
    /// </summary>
    internal class SerialLicenseActivationTypeSelectionStepViewModel : WizardStepViewModelBase
    {
        private bool _isSerialActivationSelected;
        private bool _isManualActivationSelected; 

        public bool IsSerialActivationSelected
        {
            get { return _isSerialActivationSelected; }
            set
            {
                if (_isSerialActivationSelected == value)
                {
                    return;
                }

                _isSerialActivationSelected = value;
                RaisePropertyChanged("IsSerialActivationSelected");
            }
        }

        /// <summary>
        /// Not read anywhere in this class; the two flags are not kept mutually exclusive here, and
        /// only IsSerialActivationSelected decides the route.
        /// </summary>
        public bool IsManualActivationSelected
        {
            get { return _isManualActivationSelected; }
            set
            {
                if (_isManualActivationSelected == value)
                {
                    return;
                }

                _isManualActivationSelected = value;
                RaisePropertyChanged("IsManualActivationSelected");
            }
        }

        /// <summary>
        /// Evaluated on every read by querying whether this is the wizard's first step; no change
        /// notification is raised for it.
        /// </summary>
        public bool IsBackButtonEnabled
        {
            get
            {
                return !RaiseIsThisStepFirst();
            }
        }

        /// <summary>
        /// Command responsible for performing an operation on Next button.
        /// </summary>
        public RelayCommand NextCommand { get; private set; }

        #region Constructors

        public SerialLicenseActivationTypeSelectionStepViewModel(IClientLicensing licensing) : base(licensing)
        {
            NextCommand = new RelayCommand(NextCommandExecute);
            // Because of this default, pressing Next without touching the options goes to serial
            // activation.
            IsSerialActivationSelected = true;
        }

        #endregion

        private void NextCommandExecute()
        {
            if (IsSerialActivationSelected)
            {
                RaiseNavigatingTo(new SerialLicenseActivationStepViewModel(_licensing));
            }
            else
            {
                // Reached whenever IsSerialActivationSelected is false, whatever
                // IsManualActivationSelected holds; the false argument is passed through
                // unchanged.
                RaiseNavigatingTo(new ManualLicenseActivationStepViewModel(_licensing, false));
            }
        }
    }
}
