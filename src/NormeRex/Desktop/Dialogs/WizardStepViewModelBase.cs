/*
 * Base view model for one wizard step: derived steps set which buttons show, decide whether Next
 * and Back are allowed, and raise the events the owning wizard listens to. Next runs CanMoveNext
 * and then DoMoveNext. Back runs CanMoveBack, then OnMoveBack, then raises NavigatingBack. The
 * base never raises NavigatingTo itself; only a derived class can, through RaiseNavigatingTo with
 * the target step. The step factory resolved from the container is kept for derived steps.
 */
using System;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.PlugIns;

namespace NormeRex.Desktop.Dialogs
{
    public class WizardStepViewModelBase : DataValidationViewModel, IWizardStep
    {
        // PUBLIC
        protected WizardStepViewModelBase(IDependencyContainer container)
            : base(container)
        {
            // Steps start out able to complete until something clears CanComplete.
            CanComplete = true;
            // Back and Next go through the private handlers, so the overridable checks run both
            // when the buttons are enabled and again when the commands execute.
            BackCommand = new RelayCommand(OnBackCommand, CanBack);
            NextCommand = new RelayCommand(OnNextCommand, CanNext);
            // The factory is resolved once here, so the container must already know
            // IWizardStepFactory when a step is constructed.
            _stepFactory = Container.Resolve<IWizardStepFactory>();
        }

        protected IWizardStepFactory StepFactory { get { return _stepFactory; } }

        /// <summary>
        /// A plain property without change notification, so bindings do not see later changes to
        /// it.
        /// </summary>
        public bool IsOptional
        {
            get { return _isOptional; }
            protected set { _isOptional = value; }
        }
        /// <summary>
        /// These flags notify bindings through Set; IsBackButtonAvailable also drives the default
        /// CanMoveBack.
        /// </summary>
        public bool IsBackButtonAvailable
        {
            get { return _isBackButtonAvailable; }
            protected set
            {
                Set(ref _isBackButtonAvailable, value, "IsBackButtonAvailable");
            }
        }
        public bool IsNextButtonAvailable
        {
            get { return _isNextButtonAvailable; }
            protected set
            {
                Set(ref _isNextButtonAvailable, value, "IsNextButtonAvailable");
            }
        }
        public bool IsCancelButtonAvailable
        {
            get { return _isCancelButtonAvailable; }
            protected set
            {
                Set(ref _isCancelButtonAvailable, value, "IsCancelButtonAvailable");
            }
        }
        public bool IsFinishButtonAvailable
        {
            get { return _isFinishButtonAvailable; }
            protected set
            {
                Set(ref _isFinishButtonAvailable, value, "IsFinishButtonAvailable");
            }
        }
        public bool IsRequestedProgress
        {
            get { return _isRequestedProgress; }
            protected set
            {
                Set(ref _isRequestedProgress, value, "IsRequestedProgress");
            }
        }

        /// <summary>
        /// Unlike the button flags, this has a public setter, so code outside the step can change
        /// it.
        /// </summary>
        public bool CanComplete
        {
            get { return _canComplete; }
            set
            {
                Set(ref _canComplete, value, "CanComplete");
            }
        }


        #region Events

        /// <summary>
        /// Relays to interested parties that we're on our way to the next step in the wizard
        /// </summary>
        public event Action<IWizardStep, IWizardStep> NavigatingTo;
        /// <summary>
        /// The target step goes to the wizard, which pushes this step onto its history; the wizard
        /// ignores a null target.
        /// </summary>
        protected void RaiseNavigatingTo(IWizardStep step)
        {
            if (NavigatingTo != null)
                NavigatingTo(this, step);
        }

        /// <summary>
        /// Relays to interested parties that we're navigating back on this step
        /// </summary>
        public event Action<IWizardStep> NavigatingBack;
        /// <summary>
        /// Private so that NavigatingBack is raised only after OnBackCommand has run OnMoveBack.
        /// </summary>
        private void RaiseNavigatingBack()
        {
            if (NavigatingBack != null)
                NavigatingBack(this);
        }

        /// <summary>
        /// Relays to interested parties that the wizard is closing on this step
        /// </summary>
        public event Action<IWizardStep, WizardClosingEventArgs> Closing;
        /// <summary>
        /// Null, true or false is wrapped in new args and passed to the wizard unchanged; the
        /// overload below forwards an instance that is already built.
        /// </summary>
        protected void RaiseClosing(bool? isSuccess)
        {
            if (Closing != null)
                Closing(this, new WizardClosingEventArgs(isSuccess));
        }
        protected void RaiseClosing(WizardClosingEventArgs args)
        {
            if (Closing != null)
                Closing(this, args);
        }

        #endregion


        #region Buttons

        public RelayCommand BackCommand { get; private set; }
        public RelayCommand NextCommand { get; private set; }
        /// <summary>
        /// The base assigns no Cancel or Finish commands; derived steps set them, and they stay
        /// null otherwise.
        /// </summary>
        public RelayCommand CancelCommand { get; protected set; }
        public RelayCommand FinishCommand { get; protected set; }

        private bool CanBack()
        {
            return CanMoveBack();
        }

        private void OnBackCommand()
        {
            // The check is repeated because Execute can be called without CanExecute, for example
            // from code.
            if (CanMoveBack() == false) return;
            OnMoveBack();
            RaiseNavigatingBack();
        }

        private bool CanNext()
        {
            return CanMoveNext();
        }

        private void OnNextCommand()
        {
            // MoveNext checks CanMoveNext again, so an override is evaluated twice per click.
            if (CanMoveNext())
                MoveNext();
        }

        #region Virtual Overrides

        protected virtual bool CanMoveNext()
        {
            return true;
        }
        protected virtual void DoMoveNext()
        {
        }

        #endregion

        /// <summary>
        /// Forces re-evaluation of CanMoveNext and triggers the neccessary control updates via ICommand inheritance.
        /// </summary>
        protected void UpdateCanMoveNext()
        {
            NextCommand.RaiseCanExecuteChanged();
        }

        #region Navigation

        /// <summary>
        /// Moves to the next step.
        /// </summary>
        public void MoveNext()
        {
            // This public entry point lets a caller advance without the command while keeping the
            // same guard.
            if (CanMoveNext())
                DoMoveNext();
        }

        /// <summary>
        /// Back is allowed exactly when the back button is shown, so DisableBackwardNavigation also
        /// turns Back into a no-op.
        /// </summary>
        protected virtual bool CanMoveBack()
        {
            return IsBackButtonAvailable;
        }
        protected virtual void OnMoveBack()
        {
        }

        #endregion

        #endregion


        #region IWizardStep implementation

        /// <summary>
        /// The wizard calls this each time the step becomes current through forward or back
        /// navigation, but not for the step passed to Init.
        /// </summary>
        public virtual void Activate() { }

        #endregion

        public void DisableBackwardNavigation()
        {
            // After this, CanMoveBack returns false unless a derived class overrides it.
            IsBackButtonAvailable = false;
        }


        // PRIVATE
        private readonly IWizardStepFactory _stepFactory;
        private bool _isOptional;
        private bool _isBackButtonAvailable;
        private bool _isNextButtonAvailable;
        private bool _isCancelButtonAvailable;
        private bool _isFinishButtonAvailable;
        private bool _isRequestedProgress;
        private bool _canComplete;
    }
}
