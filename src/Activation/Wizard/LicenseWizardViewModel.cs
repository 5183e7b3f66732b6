/*
 * Hosts the license wizard: it chooses the first step from the requested WizardMode, keeps the
 * current step and a stack of earlier steps, and builds the window title. It drives navigation by
 * reacting to the current step's events. NavigatingTo pushes the current step and shows the new
 * one. NavigatingBack pops the stack, or ends the wizard when the stack is empty. Closing raises
 * Closed. Activation results reported by steps are stored in IsActivated, and CanClose asks the
 * current step whether the wizard may close.
 */
#region Usings
using System;
using System.Collections.Generic;

using GalaSoft.MvvmLight;
using JetBrains.Annotations;

using NormeRex.Desktop.Licensing.Common;
using NormeRex.Desktop.Licensing.UI.Models;
using NormeRex.Desktop.Licensing.UI.ViewModels;
using NormeRex.PlugIns.Logging;
#endregion

namespace Activation.Wizard
{
    internal class LicenseWizardViewModel : ViewModelBase
    {
        /// <summary>
        /// Raised when a step asks to close or when the user goes back from a step with nothing
        /// left on the stack.
        /// </summary>
        public event Action<LicenseWizardViewModel> Closed;

        private readonly ILog _log;
        private readonly IClientLicensing _licensing;
        private WizardStepViewModelBase _currentStep;

        /// <summary>
        /// Steps left by forward navigation, with the most recently left step on top.
        /// </summary>
        private readonly Stack<WizardStepViewModelBase> _undoSteps = new Stack<WizardStepViewModelBase>();


        public LicenseWizardViewModel(
            [NotNull] IClientLicensing licensing,
            [NotNull] ILog log,
            WizardMode wizardKind)
        {
            if (licensing == null)
                throw new ArgumentNullException(nameof(licensing));

            _licensing = licensing;
            _log = log ?? throw new ArgumentNullException(nameof(log));

            var licenseDetails = _licensing.GetCurrentLicenseDetails();
            // Stays " " and CurrentStep stays null for a mode that no case handles.
            var subTitle = " ";

            switch (wizardKind)
            {
                case WizardMode.ActivationFull:
                    CurrentStep = new LicenseActivationChoiceViewModel(licensing, log);
                    subTitle = " " + "Activation";
                    break;
                case WizardMode.ActivationSerial:
                    CurrentStep = new ActivationMethodStep(licensing, log);
                    subTitle = " " + "Activation";
                    break;
                case WizardMode.ActivationSubscription:
                    CurrentStep = new SubscriptionLoginStepViewModel(licensing, log);
                    subTitle = " " + "Activation";
                    break;
                case WizardMode.Actualization:
                    CurrentStep = new SerialLicenseActualizationStepViewModel(licensing, log);
                    subTitle = " " + "Activation";
                    break;
                case WizardMode.Deactivation:
                    CurrentStep = new LicenseDeactivationViewModel(licensing, log);
                    subTitle = " " + "Deactivation";
                    break;
                case WizardMode.Registration:
                    var registrationStep = new RegistrationWizard(_licensing, log);
                    subTitle = " " + "Registration";
                    // Registration starts from the first step exposed by RegistrationWizard
                    // instead of a step built directly.
                    CurrentStep = registrationStep.FirstStep;
                    break;
            }

            // For example, "App" in Deactivation mode gives "App - License Deactivation Wizard".
            Title = licenseDetails.ApplicationName + " - License" + subTitle + " Wizard";
        }

        public ILog Log => _log;

        public bool? IsActivated { get; private set; }

        [CanBeNull]
        public WizardStepViewModelBase CurrentStep
        {
            get { return _currentStep; }
            private set
            {
                // Assigning the same instance again does nothing, which keeps its handlers from
                // being attached twice.
                if (_currentStep == value)
                    return;

                // The old step is detached before the switch so that its ActivationStateUpdated,
                // Closing, NavigatingTo and NavigatingBack events no longer drive the wizard.
                if (_currentStep != null)
                    UnsubscribeFromStep(_currentStep);
                _currentStep = value;
                if (_currentStep != null)
                    SubscribeToStep(_currentStep);

                RaisePropertyChanged(nameof(CurrentStep));
            }
        }

        [CanBeNull]
        public string Title { get; private set; }


        private void RaiseEndWizard()
        {
            Closed?.Invoke(this);
        }

        private void SubscribeToStep(WizardStepViewModelBase step)
        {
            step.ActivationStateUpdated += OnStepActivationStateUpdated;
            step.Closing += OnStepClosing;
            step.NavigatingTo += OnStepNavigatingTo;
            step.NavigatingBack += OnStepNavigatingBack;
            step.IsThisStepFirst += IsAtBeginning;
        }

        private bool IsAtBeginning()
        {
            // Steps query this through IsThisStepFirst; it is true when no earlier step is on the
            // stack.
            return _undoSteps?.Count == 0;
        }

        private void OnStepNavigatingBack(WizardStepViewModelBase sender)
        {
            if (_undoSteps != null)
            {
                if (_undoSteps.Count > 0)
                {
                    var gotoStep = _undoSteps.Pop();
                    // A popped step that has an OwnerTag is skipped, and the step beneath it is
                    // shown instead.
                    if (gotoStep?.OwnerTag != null)
                        gotoStep = _undoSteps.Pop();

                    CurrentStep = gotoStep;
                    return;
                }
            }

            // Going back with an empty stack ends the wizard instead of navigating.
            RaiseEndWizard();
        }

        private void UnsubscribeFromStep(WizardStepViewModelBase step)
        {
            step.ActivationStateUpdated -= OnStepActivationStateUpdated;
            step.Closing -= OnStepClosing;
            step.NavigatingTo -= OnStepNavigatingTo;
            step.NavigatingBack -= OnStepNavigatingBack;
        }

        private void OnStepNavigatingTo(WizardStepViewModelBase sender, WizardStepViewModelBase previousStep)
        {
            // The handler's second argument is the step to show, not a past step. Going A then B
            // leaves [A] on the stack with B current, and going back pops A.
            _undoSteps.Push(CurrentStep);
            CurrentStep = previousStep;
        }

        private void OnStepClosing(WizardStepViewModelBase sender)
        {
            RaiseEndWizard();
        }

        private void OnStepActivationStateUpdated(WizardStepViewModelBase sender, bool? obj)
        {
            // Stores the step's result unchanged: true, false, or null.
            IsActivated = obj;
        }

        public bool CanClose()
        {
            // With no current step closing is allowed; otherwise the step decides, for example the
            // deactivation link step returns false.
            return CurrentStep?.ConfirmWizardClosing() ?? true;
        }
    }
}
