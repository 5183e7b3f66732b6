namespace NormeRex.Desktop.Licensing.UI
{
    using System;
    using NormeRex.Desktop.Licensing.Common;
    using NormeRex.PlugIns.Logging;

    /// <summary>
    /// The licensing service as ClientLicensingManagement and the licensing screens use it: the client licensing
    /// (ClientLicensing) made from the program's configuration, with its validation told as an ErrorType.
    /// </summary>
    internal class LicenseService : ClientLicensing, IDisposable
    {
        private readonly ILog log;

        public LicenseService(IClientLicensingConfiguration config, ILog log)
            : base(config as ClientLicensingConfiguration ?? throw new ArgumentException("The client licensing needs a ClientLicensingConfiguration.", "config"))
        {
            this.log = log ?? throw new ArgumentNullException("log");
        }

        /// <summary>
        /// Validates the current license. On failure the error is Expired when the license has run out, and
        /// IdentityValidationFailed for any other license that does not validate (none found, invalid, tampered).
        /// </summary>
        public bool TryValidateCurrentLicense(out ErrorType errorType, out string errorMessage)
        {
            errorMessage = TryValidateCurrentLicense();
            if (errorMessage == null)
            {
                errorType = ErrorType.None;
                return true;
            }

            var details = GetCurrentLicenseDetails();
            errorType = details != null && details.LicenseStatus == "Expired" ? ErrorType.Expired : ErrorType.IdentityValidationFailed;
            log.Info("The license did not validate: " + errorMessage);
            return false;
        }

        /// <summary>
        /// The service holds no open license: each call loads and disposes its own.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
