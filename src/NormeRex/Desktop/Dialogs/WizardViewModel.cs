/*
 * Runs a wizard as a sequence of steps. It subscribes to the current step's events, moves forward
 * when a step names its successor and moves back through a history stack. It relays a step's
 * closing request as its own Closing event. Init sets the first step; Cleanup detaches it and
 * empties the history.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;

namespace NormeRex.Desktop.Dialogs
{
    public class WizardViewModel : ViewModelBase, IWizard
    {
        // PUBLIC
        public string IconPath
        {
            get { return _iconPath; }
            set
            {
                _iconPath = value;
                RaisePropertyChanged(() => IconPath);
            }
        }
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        public IWizardStep CurrentStep
        {
            get { return _currentStep; }
            private set
            {
                // Switching steps moves the three event subscriptions from the old step to the new
                // one, so only the current step can drive navigation; assigning the same step does
                // nothing.
                if (_currentStep == value) return;
                if (_currentStep != null)
                    UnhandleStepClosingEventHandlers(_currentStep);
                _currentStep = value;
                if (_currentStep != null)
                    HandleStepClosingEventHandlers(_currentStep);
                RaisePropertyChanged("CurrentStep");
            }
        }

        public event Action<WizardViewModel, WizardClosingEventArgs> Closing;
        private void RaiseClosing(bool? isSuccess)
        {
            if (Closing != null)
                Closing(this, new WizardClosingEventArgs(isSuccess));
        }
        private void RaiseClosing(WizardClosingEventArgs args)
        {
            if (Closing != null)
                Closing(this, args);
        }

        public void Init(IWizardStep step)
        {
            // Init can also replace the current step in the middle of a run; the history is left
            // as it is.
            if (step == null) throw new ArgumentNullException("step");
            CurrentStep = step;
        }

        private void HandleStepClosingEventHandlers(IWizardStep step)
        {
            step.Closing += OnStep_Closing;
            step.NavigatingTo += OnStep_NavigatingTo;
            step.NavigatingBack += OnStep_NavigatingBack;
        }

        private void UnhandleStepClosingEventHandlers(IWizardStep step)
        {
            step.Closing -= OnStep_Closing;
            step.NavigatingTo -= OnStep_NavigatingTo;
            step.NavigatingBack -= OnStep_NavigatingBack;
        }

        private void OnStep_NavigatingBack(IWizardStep step)
        {
            // With no usable step in the history, the wizard closes with false instead of moving.
            var goBackToStep = PopPreviousStep(_history);
            if (goBackToStep == null)
            {
                RaiseClosing(false);
                return;
            }

            NavigateToStep(goBackToStep);
        }

        private void OnStep_NavigatingTo(IWizardStep step, IWizardStep nextStep)
        {
            if (nextStep == null) return;
            // The step being left is pushed only on forward moves; going back pops and never
            // pushes, so the stack holds the forward path.
            _history.Push(CurrentStep);
            NavigateToStep(nextStep);
        }

        private void NavigateToStep(IWizardStep step)
        {
            CurrentStep = step;
            // Activate runs after the swap, so the step is already subscribed when it activates.
            CurrentStep.Activate();
        }

        private void OnStep_Closing(IWizardStep step, WizardClosingEventArgs args)
        {
            RaiseClosing(args);
        }

        /// <summary>
        /// Forward-only steps are popped and discarded until an ordinary step is found. Example:
        /// history A then B on top, B forward-only, current C: going back pops B, skips it, pops A
        /// and shows A, leaving the history empty. With only B stored, the result is null and the
        /// wizard closes.
        /// </summary>
        private IWizardStep PopPreviousStep(Stack<IWizardStep> history)
        {
            if (history == null || history.Count == 0)
                return null;
            var step = history.Pop();
            if (step as IForwardOnlyWizardStep == null)
                return step;
            return PopPreviousStep(history);
        }


        #region ViewModelBase Members

        public override void Cleanup()
        {
            base.Cleanup();

            // Setting null unsubscribes from the current step before the history is released.
            CurrentStep = null;
            _history.Clear();
            _history.TrimExcess();
        }

        #endregion


        // PRIVATE
        private readonly Stack<IWizardStep> _history = new Stack<IWizardStep>();
        private string _iconPath;
        private string _title;
        private IWizardStep _currentStep;
    }
}
