using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace NormeRex.Desktop.Licensing
{
    /// <summary>
    /// The settings a program hands to the client licensing (<see cref="IClientLicensingConfiguration" />): the
    /// application's id, name and features, and where the licensing service and website are. The optional settings
    /// are set by object initializer, as MADLicense does for the desktop.
    /// </summary>
    public class ClientLicensingConfiguration : IClientLicensingConfiguration
    {
        public ClientLicensingConfiguration(string applicationId, string applicationName, IEnumerable<string> features)
        {
            if (applicationId == null) throw new ArgumentNullException(nameof(applicationId));
            ApplicationId = new Guid(applicationId);
            ApplicationName = applicationName ?? throw new ArgumentNullException(nameof(applicationName));
            Features = (features ?? Enumerable.Empty<string>()).ToArray();
            ApplicationVersion = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version;
        }

        public ClientLicensingConfiguration(string applicationId, string applicationName, IEnumerable<string> features,
            string licensingServiceHost, string licensingWebsitePath, string licensingServicePath, string licensingValidationKey)
            : this(applicationId, applicationName, features)
        {
            LicensingServiceHost = licensingServiceHost;
            LicensingWebsitePath = licensingWebsitePath;
            LicensingServicePath = licensingServicePath;
            LicensingValidationKey = licensingValidationKey;
        }

        public Guid ApplicationId { get; }

        public string ApplicationName { get; }

        public Version ApplicationVersion { get; }

        public IEnumerable<string> Features { get; }

        public bool? DisableInternetAccess { get; set; }

        public bool IsSerialActivationAllowed { get; set; } = true;

        public bool IsSubscriptionActivationAllowed { get; set; } = true;

        public bool CurrentUserRunOnly { get; set; }

        public string SupportEmail { get; set; }

        public string LicensingServiceHost { get; set; }

        public string LicensingWebsitePath { get; set; }

        public string LicensingServicePath { get; set; }

        public string LicensingValidationKey { get; set; }

        public DateTime? ReleaseDate { get; set; }
    }
}
