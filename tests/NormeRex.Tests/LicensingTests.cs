namespace NormeRex.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using NormeRex.Desktop.Licensing;
    using NormeRex.Desktop.Licensing.Common;
    using Xunit;

    /// <summary>
    /// The client licensing on the licence library's stand-in, which always refuses: the licence check stays in
    /// force, nothing validates and nothing activates. ClientLicensing is internal: it is made as its callers make it,
    /// from a ClientLicensingConfiguration, and used through IClientLicensing.
    /// </summary>
    public class LicensingTests : IDisposable
    {
        private readonly ClientLicensingConfiguration configuration;

        public LicensingTests()
        {
            // A new application id a test: the local settings file lives in a folder named after it.
            configuration = new ClientLicensingConfiguration(Guid.NewGuid().ToString(), "NormeRex Desktop", new[] { "Analysis", "Export" })
            {
                CurrentUserRunOnly = true,
                DisableInternetAccess = true,
                IsSubscriptionActivationAllowed = false,
                SupportEmail = "support@example.com"
            };
        }

        public void Dispose()
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "NormeRex", "Licensing",
                configuration.ApplicationId.ToString());
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
        }

        private IClientLicensing MakeClientLicensing()
        {
            var type = typeof(ClientLicensingConfiguration).Assembly.GetType("NormeRex.Desktop.Licensing.ClientLicensing", true);
            return (IClientLicensing) Activator.CreateInstance(type, configuration);
        }

        [Fact]
        public void TheLicenceCheckRefusesAndNoLicenceOrFeatureIsReported()
        {
            var licensing = MakeClientLicensing();

            var error = licensing.TryValidateCurrentLicense();

            Assert.False(string.IsNullOrEmpty(error));
            Assert.Null(licensing.GetCurrentLicenseType());
            // No licence details, so no feature is licensed.
            Assert.Null(licensing.GetCurrentLicenseDetails());
        }

        [Fact]
        public void ActivationIsRefusedWithItsMessage()
        {
            var licensing = MakeClientLicensing();

            bool isStatic;
            string serialError;
            var activated = licensing.TryActivateSerialLicense("ABCDE-ABCDE-ABCDE-ABCDE-ABCDE-ABCDE-AZZZZ", "user@example.com", out isStatic, out serialError);
            var manualError = licensing.TryActivateManually("AAAA");

            Assert.False(activated);
            Assert.False(isStatic);
            Assert.False(string.IsNullOrEmpty(serialError));
            Assert.StartsWith("License activation failed. ", manualError);
            Assert.False(string.IsNullOrEmpty(licensing.TryActivateSubscriptionLicense("user", "password")));
        }

        [Fact]
        public void OnlySerialLicencesAreDeactivatedOnTheServer()
        {
            var licensing = MakeClientLicensing();

            Assert.Equal("Your license does not support this type of deactivation.", licensing.DeactivateLicenseOnServer());
        }

        [Fact]
        public void TheActivationTypesOfferedFollowTheConfiguration()
        {
            var licensing = MakeClientLicensing();

            Assert.Equal(new[] { LicenseType.Serial }, licensing.AvailableActivationTypes.ToArray());
        }

        [Fact]
        public void WithoutInternetTheRegistrationIsNotFoundOnTheServer()
        {
            var licensing = MakeClientLicensing();
            var details = new RegistrationDetails { Email = "user@example.com" };

            Assert.False(licensing.CheckRegistrationOnServer("user@example.com", details));
            Assert.Null(details.UserName);
            Assert.True(licensing.GetIsRegistrationDesirable());
        }

        [Fact]
        public void AHiddenRegistrationLinkIsKeptInTheLocalSettings()
        {
            var first = MakeClientLicensing();
            var settings = first.GetType().GetProperty("Settings").GetValue(first);
            settings.GetType().GetProperty("HideRegistrationLink").SetValue(settings, true);

            // Another client of the same application reads the settings file written by the first.
            Assert.False(MakeClientLicensing().GetIsRegistrationDesirable());
        }

        [Fact]
        public void ARefusedLicenceIsReportedAsNoValidLicence()
        {
            var type = typeof(ClientLicensingConfiguration).Assembly.GetType("NormeRex.Desktop.Licensing.ExtendedCryptoLicense", true);
            var license = Activator.CreateInstance(type, "key", configuration);

            Assert.Equal("No valid license found", type.GetMethod("GetStatusCodeAsString").Invoke(license, null));
            Assert.Equal("No valid license found.", type.GetMethod("GetStatusCodeAsErrorMessage").Invoke(license, null));
        }
    }
}
