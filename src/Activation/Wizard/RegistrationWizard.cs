/*
 * Builds the registration flow's first step: a RegistrationStepViewModel pre-filled with the
 * application id and email from the current license. It is paired with a BackgroundOperationStep
 * that saves the details. The same _registrationDetails is passed to the step and later sent to
 * SaveRegistrationDetails by OnNextButtonClicked.
 */
using NormeRex.PlugIns.Logging;
using JetBrains.Annotations;
using System;
using NormeRex.Desktop.Licensing.UI.ViewModels;
using NormeRex.Desktop.Licensing.Common;

namespace Activation.Wizard
{
    internal class RegistrationWizard
    {
        private readonly ILog _log;
        private readonly IClientLicensing _licensing;
        private readonly RegistrationDetails _registrationDetails;

        public RegistrationWizard([NotNull] IClientLicensing licensing, [NotNull] ILog log)
        {
            // Only log is null-checked; licensing is used directly on the next lines.
            if (log == null) throw new ArgumentNullException("log");
            _log = log;
            _licensing = licensing;

            // Pre-populate the registration details screen with the user's details,
            // if a license has already been installed in the past.
            LicenseDetails details = _licensing.GetCurrentLicenseDetails();
            // Only ApplicationId and Email are copied from the existing license.
            _registrationDetails = new RegistrationDetails {ApplicationId = details.ApplicationId, Email = details.Email};
            var saveStep = new BackgroundOperationStep(OnNextButtonClicked, log);
            FirstStep = new RegistrationStepViewModel(_registrationDetails, saveStep, log, "Register");
        }

        private ILog Log
        {
            get { return _log; }
        }

        public WizardStepViewModelBase FirstStep { get; private set; }

        /// <summary>
        /// Runs on a pool thread through BackgroundOperationStep. A null or empty result from
        /// SaveRegistrationDetails leads to the registered screen. A non-empty result, or an
        /// exception's own message, is returned as error text with a null step, so the user sees
        /// the specific message rather than the generic one.
        /// </summary>
        private WizardStepViewModelBase OnNextButtonClicked(out string errorText)
        {
            errorText = null;
            try
            {
                errorText = _licensing.SaveRegistrationDetails(_registrationDetails);
                if (String.IsNullOrEmpty(errorText))
                {
                    return ActivationResultViewModel.CreateRegistered(Log);
                }
            }
            catch (Exception exception)
            {
                errorText = exception.Message;
            }
            return null;
        }
    }
}
