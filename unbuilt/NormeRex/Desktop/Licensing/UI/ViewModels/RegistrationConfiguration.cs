/*
 * Builds the registration wizard chain: a user-details step leads to a
 * PerformingOperationStepViewModel whose processor saves the details, and success leads to a
 * finish page. Both steps share one RegistrationDetails object, which the details step fills and
 * ProcessingRegistration later sends.
 */
using NormeRex.Desktop.Licensing.Common;

namespace NormeRex.Desktop.Licensing.UI.ViewModels
{
    /// <summary>
    /// A class encapsulating all the necessary steps to perform registration.
    /// </summary>
    internal class RegistrationConfiguration
    {
        private readonly IClientLicensing _licensing;
        private readonly RegistrationDetails _registrationDetails;
        private readonly WizardStepViewModelBase _firstStep;

        public WizardStepViewModelBase FirstStep
        {
            get { return _firstStep; }
        }

        public RegistrationConfiguration(IClientLicensing licensing)
        {
            _licensing = licensing;
            var licenseDetails = _licensing.GetCurrentLicenseDetails();

            var operation = new PerformingOperationStepViewModel(ProcessingRegistration);
            // Prefilled with the application id and email from the current license; the
            // user-details step adds the rest.
            _registrationDetails = new RegistrationDetails { ApplicationId = licenseDetails.ApplicationId, Email = licenseDetails.Email };
            _firstStep = new UserDetailsStepViewModel(_registrationDetails, operation, "Register");
        }

        private WizardStepViewModelBase ProcessingRegistration(out string error)
        {
            error = null;

            try
            {
                error = _licensing.SaveRegistrationDetails(_registrationDetails);
                if (string.IsNullOrEmpty(error))
                {
                    return FinishStepViewModel.SuccessfulRegistration;
                }
            }
            catch (System.Exception ex)
            {
                // An exception from saving becomes the error text, so the operation step shows it
                // instead of its generic internal-error message.
                error = ex.Message;
            }

            return null;
        }
    }
}
