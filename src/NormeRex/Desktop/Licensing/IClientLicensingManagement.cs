using System;
using JetBrains.Annotations;
using NormeRex.Desktop.Licensing.Common;

namespace NormeRex.Desktop.Licensing
{

    /// <summary>
    /// Defines licensing management methods, designed to help with common tasks such as validating a license,
    /// activating a license, checking feature availability, etc.
    /// </summary>
    public interface IClientLicensingManagement : IDisposable
    {

        /// <summary>
        /// This must be called before any other licensing is initialized.
        /// </summary>
        /// <remarks>This initializes internal licensing libraries and setup.</remarks>
        void InitializeInterface();

        /// <summary>
        /// Activates your license.
        /// </summary>
        /// <param name="ownerWindowHandle">The owner window handle.</param>
        [CanBeNull]
        bool? UnsafeActivateLicense([CanBeNull] object ownerWindowHandle);

        /// <summary>
        /// Activates your license strictly through our LicenseActivationWindow window. Use this method to skip or bypass License Activation Choice window that displays first.
        /// </summary>
        /// <param name="ownerWindowHandle">The owner window handle.</param>
        /// <returns>
        /// [null] if an unhandled exception occurred or license was not valid in any way, [true] if license was refreshed, or [false] if license was cancelled.
        /// </returns>
        [CanBeNull]
        bool? ActivateLicense([CanBeNull] object ownerWindowHandle);

        /// <summary>
        /// Activates your license only if the license is expired or invalid.
        /// </summary>
        /// <param name="ownerWindowHandle">The owner window handle.</param>
        /// <returns>[null] if an unhandled exception occurred or license was not valid in any way, [true] if license was refreshed, or [false] if license was cancelled.</returns>
        [CanBeNull]
        bool? ActualizeLicense([CanBeNull] object ownerWindowHandle);

        /// <summary>
        /// Validates your license.
        /// </summary>
        /// <param name="ownerWindowHandle">The owner window handle.</param>
        /// <param name="handleRegistration">if set to <pre>True</pre> automatically handle registration if needed.</param>
        bool ValidateLicense([CanBeNull] object ownerWindowHandle, bool handleRegistration = true);

        /// <summary>
        /// Validates your license.
        /// </summary>
        /// <param name="ownerWindowHandle">The owner window handle.</param>
        /// <param name="handleRegistration">if set to <pre>True</pre> automatically handle registration if needed.</param>
        /// <param name="getCanShowError">A custom method to use for determining whether or not the error message should be shown, or simply ignored.</param>
        bool ValidateLicense([CanBeNull] object ownerWindowHandle, bool handleRegistration, [NotNull] Predicate<ErrorType> getCanShowError);

        /// <summary>
        /// Validates your license.
        /// </summary>
        /// <param name="ownerWindowHandle">The owner window handle.</param>
        /// <param name="handleRegistration">if set to <pre>True</pre> automatically handle registration if needed.</param>
        /// <param name="errorType">Type of the error.</param>
        /// <param name="errorMessage">The error message.</param>
        bool ValidateLicense([CanBeNull] object ownerWindowHandle, bool handleRegistration, [CanBeNull] out ErrorType errorType, [CanBeNull] out string errorMessage);

        /// <summary>
        /// Shows the current license details.
        /// </summary>
        /// <param name="ownerWindowHandle">The owner window handle.</param>
        void ShowCurrentLicenseDetails([CanBeNull] object ownerWindowHandle);

        /// <summary>
        /// Shows the current license details.
        /// </summary>
        /// <param name="ownerWindowHandle">The owner window handle.</param>
        /// <param name="wasDeactivated">if set to <pre>True</pre> license was deactivated.</param>
        void ShowCurrentLicenseDetails([CanBeNull] object ownerWindowHandle, out bool wasDeactivated);

        /// <summary>
        /// Gets the current license details.
        /// </summary>
        [CanBeNull]
        LicenseDetails GetCurrentLicenseDetails();

        /// <summary>
        /// Gets a value determining if the current valid license has a specified feature available or not.
        /// </summary>
        /// <param name="featureName">Name of the feature.</param>
        bool CurrentLicenseHasFeature([NotNull] string featureName);

        /// <summary>
        /// Gets a value determining if the current valid license has a specified feature available or not.
        /// </summary>
        /// <param name="feature">The feature.</param>
        bool CurrentLicenseHasFeature(int feature);

        /// <summary>
        /// Deactivates your license.
        /// </summary>
        /// <param name="ownerWindowHandle">The owner window handle.</param>
        /// <returns>[null] if an exception occurred, <pre>True</pre> if license was deactivated else <pre>False</pre>.</returns>
        [CanBeNull]
        bool? DeactivateLicense([NotNull] object ownerWindowHandle);

        /// <summary>
        /// Shows the license activation UI to register a serial.
        /// </summary>
        /// <param name="ownerWindowHandle">The owner window handle.</param>
        void RegisterSerial([CanBeNull] object ownerWindowHandle);

    }
}
