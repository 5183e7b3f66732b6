using System.Collections.Generic;

namespace NormeRex.Desktop.Licensing.Common
{
    /// <summary>
    /// The client side of the licensing service as the licensing screens use it (implemented by ClientLicensing).
    /// Methods returning a string return null on success and the error text otherwise.
    /// </summary>
    public interface IClientLicensing
    {
        bool DisableInternetAccess { get; }

        IEnumerable<LicenseType> AvailableActivationTypes { get; }

        LicenseType? GetCurrentLicenseType();

        bool CheckRegistrationOnServer(string email, RegistrationDetails registrationDetails);

        string TryValidateCurrentLicense();

        bool TryActivateSerialLicense(string serial, string email, out bool isStatic, out string errorMessage);

        SerialStatus GetSerialStatus(string serial);

        string TryActivateSubscriptionLicense(string username, string password);

        string TryActivateManually(string licenseKey);

        string GetActivationUri(string serial, string email);

        LicenseDetails GetCurrentLicenseDetails();

        bool GetIsRegistrationDesirable();

        string DeactivateLicenseLocally();

        string DeactivateLicenseOnServer();

        string GetDeactivationUri(out string errorMessage);

        string SaveRegistrationDetails(RegistrationDetails registrationDetails);
    }
}
