/*
 * Event data carrying license details, stored by the constructor and exposed through a property
 * with no public setter.
 */
using System;
using NormeRex.Desktop.Licensing.Common;

namespace NormeRex.Desktop.Shared
{
    public class LicenseUpdatedEventArgs : EventArgs
    {
        public LicenseUpdatedEventArgs(LicenseDetails licenseDetails)
        {
            LicenseDetails = licenseDetails;
        }

        public LicenseDetails LicenseDetails { get; private set; }
    }
}
