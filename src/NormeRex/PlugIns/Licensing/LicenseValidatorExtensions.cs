using System.Windows;

namespace NormeRex.PlugIns.Licensing
{
    /// <summary>
    /// <see cref="ILicenseValidator"/> extensions.
    /// </summary>
    public static class LicenseValidatorExtensions
    {
        /// <summary>
        /// Validate and show license issues one time.
        /// </summary>
        /// <param name="validator">Object validator.</param>
        /// <param name="window">Owner window.</param>
        /// <returns>Is license valid.</returns>
        public static bool ValidateWithMessages(this ILicenseValidator validator, Window window = default)
        {
            // Status comes back from Validate and is read here without a null check.
            var status = validator.Validate(window);
            if (status.IsValid)
                return true;

            // Issues are shown only on failure, once per call; a valid license shows nothing.
            validator.DisplayLicenseIssuesMessage(window, status);
            return false;
        }
    }
}
