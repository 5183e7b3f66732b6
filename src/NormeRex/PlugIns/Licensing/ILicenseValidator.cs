using System.Windows;

namespace NormeRex.PlugIns.Licensing
{
    /// <summary>
    /// License validator.
    /// </summary>
    public interface ILicenseValidator : ILicenseFeatures
    {
        /// <summary>
        /// Validate the license.
        /// </summary>
        /// <param name="ownerWindow">Owner window.</param>
        /// <returns>License validity status.</returns>
        ILicenseStatus Validate(Window ownerWindow = default);

        /// <summary>
        /// Show message for validity status.
        /// </summary>
        /// <param name="ownerWindow">Owner window.</param>
        /// <param name="status">Validity status.</param>
        void DisplayLicenseIssuesMessage(Window ownerWindow, ILicenseStatus status);

        /// <summary>
        /// Display expiration message.
        /// </summary>
        void DisplayLicenseExpirationMessage();

        /// <summary>
        /// Display update license window.
        /// </summary>
        void DisplayUpdateLicensePage();
    }
}
