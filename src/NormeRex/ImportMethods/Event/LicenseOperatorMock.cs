using System.Windows;
using NormeRex.PlugIns.Licensing;

namespace NormeRex.ImportMethods.Event
{
    internal class LicenseOperatorMock : ILicenseValidator, ILicenseFeatures
    {
        public ILicenseStatus Validate(Window ownerWindow)
        {
            return new ValidLicense();
        }

        public void DisplayLicenseIssuesMessage(Window ownerWindow, ILicenseStatus status)
        {
        }

        public void DisplayLicenseExpirationMessage()
        {
        }

        public void DisplayUpdateLicensePage()
        {
        }

        public bool HasFeature(Features featureId)
        {
            return true;
        }

        public bool HasFeature(string featureName)
        {
            return true;
        }

        /// <summary>
        /// Fixed status object returned by Validate; its members are implemented explicitly, so
        /// they are reachable only through ILicenseStatus.
        /// </summary>
        private class ValidLicense: ILicenseStatus
        {
            bool ILicenseStatus.IsValid => true;

            bool ILicenseStatus.IsSupportExpired => false;

            string ILicenseStatus.ErrorMessage => null;
        }
    }
}
