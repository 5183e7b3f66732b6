/*
 * Runs the license wizard as a sequence of step view models. The constructor picks the first step
 * from the wizard mode, and from then on the steps drive navigation through events. Only the
 * current step's events are handled. Moving forward pushes the current step onto a back stack, and
 * moving back pops it. A step can also ask the wizard to close, which is passed on through
 * Closing. The last activation state reported by any step is kept in IsActivated, and the title
 * names the application and the operation.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using NormeRex.Desktop.Licensing.Common;

namespace NormeRex.Desktop.Licensing.UI.ViewModels
{
   /// <summary>
   /// The top level View-Model which runs license activation, deactivation and registration
   /// wizards.
   /// </summary>
   internal class LicenseWizardViewModel : ViewModelBase
   {
      #region Fields

      private readonly IClientLicensing _licensing;
      /// <summary>
      /// Holds the steps left by forward navigation, most recent on top; an empty stack means the
      /// current step is the first one.
      /// </summary>
      private readonly Stack<WizardStepViewModelBase> _backStack = new Stack<WizardStepViewModelBase>();

      /// <summary>
      /// Stays null until a step reports an activation state.
      /// </summary>
      private bool? _isActivated;
      private WizardStepViewModelBase _currentStep;

      #endregion
      #region Properties

      public bool? IsActivated
      {
         get { return _isActivated; }
      }

      public WizardStepViewModelBase CurrentStep
      {
         get { return _currentStep; }
         private set
         {
            if (_currentStep == value)
               return;

            // The outgoing step is detached before the new one is attached, so only the current
            // step's navigation, closing and activation events reach the wizard.
            if (_currentStep != null)
               DetachStepEvents(_currentStep);

            _currentStep = value;

            if (_currentStep != null)
               AttachStepEvents(_currentStep);

            RaisePropertyChanged(() => CurrentStep);
         }
      }

      public string Title
      {
         get; private set;
      }

      #endregion
      #region Events

      public event Action<LicenseWizardViewModel> Closing;

      private void RaiseClosing()
      {
         if (Closing != null)
            Closing(this);
      }

      #endregion

      #region Constructor

      /// <summary>
      /// Throws ArgumentNullException for a null licensing service; GetCurrentLicenseDetails is
      /// read once to supply the application name for Title.
      /// </summary>
      public LicenseWizardViewModel(IClientLicensing licensing, Models.WizardMode wizardMode)
      {
         if (licensing == null)
            throw new ArgumentNullException("licensing");

         _licensing = licensing;

         LicenseDetails details = _licensing.GetCurrentLicenseDetails();

         // The leading space separates the operation name from "License": for an application named
         // "Foo" in Deactivation mode, the title is "Foo - License Deactivation Wizard".
         string licenseOperationLabel = " ";

         switch (wizardMode)
         {
            case Models.WizardMode.ActivationFull:
               {
                  CurrentStep = new LicenseTypeSelectionStepViewModel(licensing);
                  licenseOperationLabel += "Activation";
               }
               break;

            case Models.WizardMode.ActivationSerial:
               {
                  CurrentStep = new SerialLicenseActivationTypeSelectionStepViewModel(licensing);
                  licenseOperationLabel += "Activation";
               }
               break;

            case Models.WizardMode.ActivationSubscription:
               {
                  CurrentStep = new SubscriptionLicenseActivationStepViewModel(licensing);
                  licenseOperationLabel += "Activation";
               }
               break;

            case Models.WizardMode.Deactivation:
               {
                  CurrentStep = new DeactivationStepViewModel(licensing);
                  licenseOperationLabel += "Deactivation";
               }
               break;

            case Models.WizardMode.Registration:
               {
                  // The first Registration step comes from a RegistrationConfiguration instead of
                  // being built here.
                  var registrationConfiguration = new RegistrationConfiguration(_licensing);

                  licenseOperationLabel += "Registration";
                  CurrentStep = registrationConfiguration.FirstStep;
               }
               break;

            // An unlisted mode leaves CurrentStep null, so ConfirmWizardClosing allows closing,
            // and the title keeps only the bare space: "Foo - License  Wizard".
            default:
               break;
         }

         Title = string.Format("{0} - License{1} Wizard", details.ApplicationName, licenseOperationLabel);
      }

      #endregion

      #region Step Management

      /// <summary>
      /// Subscribes to five step members; IsThisStepFirst is a callback the step invokes to ask
      /// whether there is a step to go back to.
      /// </summary>
      private void AttachStepEvents(WizardStepViewModelBase step)
      {
         step.ActivationStateUpdated += OnActivationStateUpdated;
         step.Closing += OnClosing;


         step.NavigatingTo += OnNavigatingTo;
         step.NavigatingBack += OnNavigatingBack;
         step.IsThisStepFirst += IsThisStepFirst;
      }

      private bool IsThisStepFirst()
      {
         // _backStack is assigned at construction and never reassigned, so this is true exactly
         // when no step has been pushed.
         return _backStack != null && _backStack.Count == 0;
      }

      private void OnNavigatingBack(WizardStepViewModelBase sender)
      {
         if (_backStack != null && _backStack.Count > 0)
         {
            WizardStepViewModelBase targetStep = _backStack.Pop();

            // A PerformingOperationStepViewModel is never returned to: it is popped and the step
            // below it is shown, so a stack of [Input, Performing] leads back to Input. This needs
            // another step beneath it, because a second Pop on an empty stack throws
            // InvalidOperationException.
            if (targetStep is PerformingOperationStepViewModel)
               targetStep = _backStack.Pop();

            CurrentStep = targetStep;
         }
         else
         {
            // When there is nothing to go back to, going back asks the host to close the wizard.
            RaiseClosing();
         }
      }

      private void DetachStepEvents(WizardStepViewModelBase step)
      {
         step.ActivationStateUpdated -= OnActivationStateUpdated;
         step.Closing -= OnClosing;
         step.NavigatingTo -= OnNavigatingTo;
         step.NavigatingBack -= OnNavigatingBack;
      }

      private void OnNavigatingTo(WizardStepViewModelBase sender, WizardStepViewModelBase targetStep)
      {
         // The push must come before the assignment, because the setter replaces _currentStep and
         // the step being left has to be saved first.
         _backStack.Push(CurrentStep);
         CurrentStep = targetStep;
      }

      private void OnClosing(WizardStepViewModelBase sender)
      {
         RaiseClosing();
      }

      private void OnActivationStateUpdated(WizardStepViewModelBase sender, bool? state)
      {
         // Each report overwrites the previous one, even when the new value is null.
         _isActivated = state;
      }

      #endregion

      #region Window closing

      /// <summary>
      /// Invoked by the View layer in response to Window closing (User clicked
      /// on "X" or used alt+f4)
      /// </summary>
      /// <returns>
      /// True - proceed
      /// False - cancel close operation.
      /// </returns>
      public bool ConfirmWizardClosing()
      {
         // With no current step, as with an unlisted mode, closing is always allowed.
         if (CurrentStep == null)
            return true;

         return CurrentStep.ConfirmWizardClosing();
      }

      #endregion
   }
}
