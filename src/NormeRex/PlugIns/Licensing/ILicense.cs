using System;

namespace NormeRex.PlugIns.Licensing
{
    /// <summary>
    /// License.
    /// </summary>
    public interface ILicense : ILicenseStatus
    {
        /// <summary>
        /// Application name.
        /// </summary>
        string ApplicationName { get; }
        /// <summary>
        /// Features flags.
        /// </summary>
        int Features { get; }

        // license properties

        /// <summary>
        /// Additional registerd user email.
        /// </summary>
        string Email { get; }

        /// <summary>
        /// Serial.
        /// </summary>
        string Serial { get; }

        /// <summary>
        /// Activation date.
        /// </summary>
        DateTime? ActivationDate { get; }

        /// <summary>
        /// Support end date.
        /// </summary>
        DateTime? SupportEndDate { get; }

        /// <summary>
        /// Expiration date.
        /// </summary>
        DateTime? ExpirationDate { get; }

        /// <summary>
        /// Days limit to use app. Null means app is not limited in days.
        /// </summary>
        int? UsageDays { get; }

        /// <summary>
        /// Days limit to use app. Returns 0 in case of limits exceeded.
        /// </summary>
        int UsageDaysLeft { get; }
    }
}
