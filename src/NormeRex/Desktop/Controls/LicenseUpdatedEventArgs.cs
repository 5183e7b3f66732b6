using System;
using NormeRex.PlugIns.Licensing;

namespace NormeRex.Desktop.Controls
{
    public class LicenseUpdatedEventArgs : EventArgs
    {
        /// <summary>
        ///   Initializes a new instance of the LicenseUpdatedEventArgs class.
        /// </summary>
        /// <param name="license"> The license. </param>
        public LicenseUpdatedEventArgs(ILicense license)
        {
            // Listeners read License without null checks, so a null license is rejected here
            // rather than surfacing later in a handler.
            if (license is null)
                throw new ArgumentNullException(nameof(license));

            this.License = license;
        }

        /// <summary>
        /// Get-only, so the license cannot be swapped between listeners.
        /// </summary>
        public ILicense License { get; }
    }
}
