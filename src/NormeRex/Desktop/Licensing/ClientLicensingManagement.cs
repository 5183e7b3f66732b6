/*
 * Wraps a license service with dialog-driven flows for activating, actualizing, validating,
 * deactivating and registering an application license, and for querying licensed features. The
 * constructor builds the service, and InitializeInterface must then create the dialog helper
 * before any flow that shows a window; the static factory does both. Each flow checks the
 * service's current license and its type, then either shows a warning or question through the
 * helper or hands the work to it. Validation clears a cached copy of the license details, which
 * feature queries reload lazily, and disposal is passed on to the service.
 */
namespace NormeRex.Desktop.Licensing
{
    using System;
    using System.Linq;
    using System.Net;
    using Common;
    using LicensingHelpers;
    using NormeRex.PlugIns.Logging;
    using UI;

    public class ClientLicensingManagement
        : IClientLicensingManagement, IDisposable
    {
        /// <summary>
        /// Whether productUrl can be reached decides if registration runs online or the user is
        /// pointed to registrationUrl instead.
        /// </summary>
        private const string productUrl = "http://www.vendor-site.example";
        private const string registrationUrl = "http://www.vendor-site.example/register-product";

        private const string ErrorUnknownFeatureName = "The given feature name is not recognized.";
        private const string ErrorSubscriptionLicenseRemoval = "Subscription license can not be deactivated from the application.";
        private const string ErrorMissingLicense = "You do not have any license for this application.";
        private const string ErrorCantActualize = "No license to actualize.";
        private const string ErrorDeactivationFailed = "Failed to deactivate your current license.";

        private readonly ILog log;
        /// <summary>
        /// Days after activation during which CheckRegistration keeps the registration prompt
        /// hidden.
        /// </summary>
        private const int maxDelayDays = 14;

        /// <summary>
        /// Dialog helper, null until InitializeInterface runs, so every method that shows a window
        /// needs that call first.
        /// </summary>
        private WpfLicenseValidation license;
        /// <summary>
        /// Cache for feature queries, filled on first use and cleared by each ValidateLicense call
        /// so that a changed license is read again.
        /// </summary>
        private LicenseDetails _currentLicenseDetails;
        private readonly LicenseService client;

        public ClientLicensingManagement(IClientLicensingConfiguration config, ILog log)
        {
            if (config == null) throw new ArgumentNullException("config");
            // Both arguments are required, and the same log goes to the service and later to the
            // dialog helper.
            this.log = log ?? throw new ArgumentNullException("log");
            client = new LicenseService(config, log);
        }

        /// <summary>
        /// The licensing management of one application, made from its configuration with the licensing's log, its
        /// dialogs initialized.
        /// </summary>
        public static ClientLicensingManagement GetLicensingForApplication(IClientLicensingConfiguration config)
        {
            var management = new ClientLicensingManagement(config, new NormeRex.Desktop.Logging.Log());
            management.InitializeInterface();
            return management;
        }

        private ILog Log { get { return log; } }
        public void InitializeInterface()
        {
            license = new WpfLicenseValidation(client, Log);
        }

        /// <summary>
        /// Runs the activation dialog directly, without the confirmation, local removal and
        /// follow-up validation that ActivateLicense adds.
        /// </summary>
        public bool? UnsafeActivateLicense(object ownerWindowHandle)
        {
            return license.RunLicenseActivation(ownerWindowHandle);
        }

        public bool? ActivateLicense(object ownerWindowHandle)
        {
            ErrorType errType;
            string errMsg;

            // Confirmation is asked only when a license currently validates; with none, activation
            // starts straight away.
            if (client.TryValidateCurrentLicense(out errType, out errMsg))
            {
                if (!license.ShowQuestion(ownerWindowHandle, "Before we can activate your new license your existing license will be removed from the system. Are you sure that you would like to proceed?"))
                    return false;
            }

            // A Serial license is removed locally before the new activation runs. A non-null message
            // from the removal means it failed, so activation is abandoned rather than run over
            // the old license.
            if (client.GetCurrentLicenseType() == LicenseType.Serial)
            {
                if (client.DeactivateLicenseLocally() is var message && message != null)
                {
                    license.ShowWarning(ownerWindowHandle, message + " " + ErrorDeactivationFailed);
                    return false;
                }
            }

            // A cancelled (null) or failed dialog yields false and skips validation; on success,
            // ValidateLicense reads the license again and may show its error or prompt for
            // registration.
            return license.RunLicenseActivation(ownerWindowHandle) == true && ValidateLicense(ownerWindowHandle);
        }

        public bool? ActualizeLicense(object ownerWindowHandle)
        {
            ErrorType errType;
            string errMsg;

            // A license that fails only with NotActualized still counts as present here; any other
            // failure, or a type other than Serial, gets the warning instead.
            var hasValidLicense = client.TryValidateCurrentLicense(out errType, out errMsg) || errType == ErrorType.NotActualized;
            if (!hasValidLicense || client.GetCurrentLicenseType() != LicenseType.Serial )
            {
                license.ShowWarning(ownerWindowHandle, ErrorCantActualize);
                return false;
            }

            return license.RunLicenseActualization(ownerWindowHandle);
        }

        public bool ValidateLicense(object ownerWindowHandle, bool handleRegistration = true)
        {
            // Every validation error is shown, because the predicate accepts all error types.
            return ValidateLicense(ownerWindowHandle, handleRegistration, _ => true);
        }

        public bool ValidateLicense(object ownerWindowHandle, bool handleRegistration, Predicate<ErrorType> getCanShowError)
        {
            if (getCanShowError == null) throw new ArgumentNullException("getCanShowError");

            var result = ValidateLicense(ownerWindowHandle, handleRegistration, out var errType, out var errMsg);
            if (!result)
            {
                // The predicate lets callers suppress the warning for chosen error types while
                // still getting false back.
                if (getCanShowError(errType))
                    license.ShowWarning(ownerWindowHandle, errMsg);
            }

            return result;
        }

        public bool ValidateLicense(object ownerWindowHandle, bool handleRegistration, out ErrorType errorType, out string errorMessage)
        {
            // Cleared before validating, so feature queries reload the details even when
            // validation fails.
            _currentLicenseDetails = null;

            if (!client.TryValidateCurrentLicense(out errorType, out errorMessage))
                return false;

            // Registration is checked only after a successful validation.
            if (handleRegistration)
                CheckRegistration(ownerWindowHandle);

            return true;
        }


        private void CheckRegistration(object ownerWindowHandle)
        {
            if (!client.GetIsRegistrationDesirable()) return;

            // Once the user has dismissed the prompt, the stored flag suppresses it on every later
            // check.
            var dismissed = client.Settings.DismissRegistrationDialog;
            if (dismissed) return;

            // With no stored activation date the delay counts as long over, so the prompt can appear
            // at once.
            var installDate = client.Settings.ActivationDate ?? DateTime.MinValue;

            // The prompt is held back until more than 14 days have passed since activation. For an
            // activation on the 1st at noon, the prompt can first show on the 15th after noon.
            if (installDate.AddDays(maxDelayDays) >= DateTime.Now) return;

            var tryToRegister = license.ShowQuestionWithDismiss(ownerWindowHandle, "Your product is not registered yet. Do you want to register it now?", ref dismissed);
            // The dismiss choice is saved whether or not the user agrees to register.
            client.Settings.DismissRegistrationDialog = dismissed;

            if (!tryToRegister) return;

            // we prefer online registration - will point to the registration page if the site is not accessible
            if (!HasConnection(productUrl))
            {
                license.ShowWarning(ownerWindowHandle, "Please go to\n"+ registrationUrl + "\nto complete registration.");
            }
            else
            {
                var result = license.RunRegistration(ownerWindowHandle);
            }
        }


        private bool HasConnection(string url)
        {
            try
            {
                // With internet access disabled, no request is made and the site counts as
                // unreachable.
                if (client.DisableInternetAccess) return false;

                var webResponse = WebRequest.Create(url).GetResponse() as HttpWebResponse;
                // Only 200 and 202 count as reachable; failures thrown by GetResponse, such as
                // error statuses or network faults, land in the catch and are logged at Info
                // level.
                return webResponse != null && (webResponse.StatusCode == HttpStatusCode.OK || webResponse.StatusCode == HttpStatusCode.Accepted);
            }
            catch (Exception ex)
            {
                this.Log.Info("The uri \"" + url + "\" is inaccessible.", ex);
                return false;
            }
        }

        public void ShowCurrentLicenseDetails(object ownerWindowHandle)
        {
            // Passes no deactivation callback, unlike the overload below when a license validates.
            license.ShowLicenseDetails(ownerWindowHandle, (Func<bool?>)null);
        }

        public void ShowCurrentLicenseDetails(object ownerWindowHandle, out bool wasDeactivated)
        {
            wasDeactivated = false;

            // A null result from the parameterless check is treated as a valid license, and only
            // then is deactivation offered. After the dialog closes, a non-null result means the
            // license is gone, and wasDeactivated reports that.
            if (client.TryValidateCurrentLicense() == null)
            {
                license.ShowLicenseDetails(ownerWindowHandle, () => DeactivateLicense(ownerWindowHandle));

                wasDeactivated = client.TryValidateCurrentLicense() != null;
            }
            else
            {
                license.ShowLicenseDetails(ownerWindowHandle, (Func<bool?>)null);
            }
        }

        public LicenseDetails GetCurrentLicenseDetails()
        {
            return client.GetCurrentLicenseDetails();
        }

        public bool CurrentLicenseHasFeature(string featureName)
        {
            if (ReferenceEquals(_currentLicenseDetails, null)) _currentLicenseDetails = client.GetCurrentLicenseDetails();

            // Feature names map to bit positions by their order: for names A, B and C, asking for
            // C gives index 2 and mask 1 << 2 = 4, while an unknown name throws.
            var featureIndex = _currentLicenseDetails.FeatureNames.ToList().IndexOf(featureName);
            if (featureIndex < 0) throw new ArgumentException(ErrorUnknownFeatureName);

            var feature = 1 << featureIndex;

            return CurrentLicenseHasFeature(feature);
        }

        public bool CurrentLicenseHasFeature(int feature)
        {
            if (ReferenceEquals(_currentLicenseDetails, null)) _currentLicenseDetails = client.GetCurrentLicenseDetails();

            var licenseDetails = _currentLicenseDetails;
            // The details can still be null if the service returned none, which reads as having no
            // features.
            if (ReferenceEquals(licenseDetails, null)) return false;

            // With Features 5 (binary 101) and mask 4, the AND is 4, so the feature is present;
            // mask 2 gives 0, so it is absent.
            return (licenseDetails.Features & feature) > 0;
        }

        public bool? DeactivateLicense(object ownerWindowHandle)
        {
            var license_type = client.GetCurrentLicenseType();
            // A null type means no license is installed at all. Any type other than Serial is a
            // subscription, which cannot be removed from here.
            if (license_type != null)
            {
                if (license_type == LicenseType.Serial)
                {
                    // Only a Serial license reaches the deactivation dialog, whose result,
                    // including null, is returned unchanged.
                    return license.RunLicenseDeactivation(ownerWindowHandle);
                }
                license.ShowWarning(ownerWindowHandle, ErrorSubscriptionLicenseRemoval);
                return false;
            }

            license.ShowWarning(ownerWindowHandle, ErrorMissingLicense);
            return false;
        }

        /// <summary>
        /// Runs the registration dialog without the delay, dismissal and connectivity checks of
        /// CheckRegistration.
        /// </summary>
        public void RegisterSerial(object ownerWindowHandle)
        {
            var result = license.RunRegistration(ownerWindowHandle);
        }

        ~ClientLicensingManagement()
        {
            DisposeImpl();
        }

        public void Dispose()
        {
            DisposeImpl();
            // Dispose and the finalizer both end in DisposeImpl; SuppressFinalize after an
            // explicit Dispose keeps the finalizer from running it again.
            GC.SuppressFinalize(this);
        }

        public void DisposeImpl()
        {
            var local = client;
            // Covers a constructor that threw before the service was assigned, since the finalizer
            // can still run on that object.
            if (local == null) return;
            local.Dispose();
        }
    }
}
