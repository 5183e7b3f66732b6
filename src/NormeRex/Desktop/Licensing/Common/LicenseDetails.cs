using System;

namespace NormeRex.Desktop.Licensing.Common
{
    /// <summary>
    /// Represents the outcome of a license validation including the error/failure message(s).
    /// </summary>
    public class LicenseDetails
    {
        /// <summary>
        /// Gets or sets the application ID.
        /// </summary>
        public Guid ApplicationId { get; set; }

        /// <summary>
        /// Gets or sets the application name.
        /// </summary>
        public string ApplicationName { get; set; }

        /// <summary>
        /// Gets or sets the features names that are activated for the license key used in validation.
        /// </summary>
        public string[] FeatureNames { get; set; }

        /// <summary>
        /// Gets or sets the license type.
        /// </summary>
        public LicenseType? LicenseType { get; set; }

        /// <summary>
        /// Gets or sets the expiration date.
        /// </summary>
        public DateTime? ExpirationDate { get; set; }

        /// <summary>
        /// Gets or sets the features BitMask value.
        /// </summary>
        public int Features { get; set; }

        /// <summary>
        /// Gets a value indicating whether the license validation has succeeded.
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>
        /// Gets or sets the email of the user.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Gets or sets the number of usage days.
        /// </summary>
        public int? UsageDays { get; set; }

        /// <summary>
        /// Gets or sets the remaning usage days left.
        /// </summary>
        public int UsageDaysLeft { get; set; }

        /// <summary>
        /// Gets or sets the license serial code.
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// Gets or sets the activation date.
        /// </summary>
        public DateTime? ActivationDate { get; set; }

        /// <summary>
        /// Gets or sets the license status.
        /// </summary>
        public string LicenseStatus { get; set; }

        /// <summary>
        /// Gets or sets the Support email.
        /// </summary>
        public string SupportEmail { get; set; }

        /// <summary>
        /// Gets or sets the support end date.
        /// </summary>
        public DateTime? SupportEndDate { get; set; }

        // Failure

        /// <summary>
        /// Gets or sets the error type.
        /// </summary>
        public ErrorType ErrorType { get; set; }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// No licence: the details shown when the licensing cannot give any (not valid, no
        /// features, no dates).
        /// </summary>
        public static readonly LicenseDetails None = new LicenseDetails();
    }

    public static class LicenseDetailsExtensions
    {
        /// <summary>
        /// Tests the Features bitmask against featureId. If featureId has several bits, the result
        /// is true when any one of them is set. A featureId of zero always gives false.
        /// </summary>
        public static bool HasFeature(this LicenseDetails details, int featureId)
        {
            // For example, Features 6 (binary 110) with featureId 4 gives 4 & 6 = 4, so the result
            // is true. With featureId 1 the result is 0, so false.
            return (details.Features & featureId) > 0;
        }
    }
}
