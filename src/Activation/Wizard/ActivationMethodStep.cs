/*
 * Lets the user choose between serial and manual activation and, when Next runs, opens the
 * matching wizard step with the same licensing and log objects. Serial activation is selected when
 * the step is created.
 */
using NormeRex.PlugIns.Logging;
using GalaSoft.MvvmLight.Command;
using JetBrains.Annotations;
using NormeRex.Desktop.Licensing.Common;
using NormeRex.Desktop.Licensing.UI.ViewModels;

namespace Activation.Wizard
{
    internal class ActivationMethodStep : WizardStepViewModelBase
    {
        /// <summary>
        /// Backing fields for two independent flags: setting one does not clear the other.
        /// </summary>
        private bool isSerialActivationSelected;
        private bool isManualActivationSelected;
        private RelayCommand nextCommand;

        public ActivationMethodStep([NotNull] IClientLicensing licensing, [NotNull] ILog log)
            : base(licensing, log)
        {
            NextCommand = new RelayCommand(PerformNextstep, false);
            // Selecting serial by default means Next opens the serial step unless the view sets
            // this flag to false.
            IsSerialActivationSelected = true;
        }

        public bool IsSerialActivationSelected
        {
            get { return isSerialActivationSelected; }
            set
            {
                if (isSerialActivationSelected == value)
                    return;

                isSerialActivationSelected = value;
                RaisePropertyChanged("IsSerialActivationSelected");
            }
        }

        public bool IsManualActivationSelected
        {
            get { return isManualActivationSelected; }
            set
            {
                if (isManualActivationSelected == value)
                    return;

                isManualActivationSelected = value;
                RaisePropertyChanged("IsManualActivationSelected");
            }
        }

        /// <summary>
        /// Declared with new, so code reading the base type's IsBackButtonEnabled gets the base
        /// value, not this one. Back is enabled unless RaiseIsThisStepFirst reports that this is
        /// the first step.
        /// </summary>
        public new bool IsBackButtonEnabled { get { return !RaiseIsThisStepFirst(); } }

        public RelayCommand NextCommand
        {
            get { return nextCommand; }
            private set { nextCommand = value; }
        }

        /// <summary>
        /// Only IsSerialActivationSelected is checked. Whenever it is false, the manual activation
        /// step opens, whatever IsManualActivationSelected holds.
        /// </summary>
        private void PerformNextstep()
        {
            if (IsSerialActivationSelected)
                RaiseNavigatingTo(new SerialActivationStep(_licensing, Log));
            else
                RaiseNavigatingTo(new ManualActivationStepViewModel(_licensing, Log, false));
        }
    }
}
