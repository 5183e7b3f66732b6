// Stand-in for Syncfusion.Licensing: the stand-in controls render nothing of their own, so a key is only kept.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        private static string licenseKey;

        /// <summary>Keeps the key the program registers before it creates a Syncfusion control.</summary>
        public static void RegisterLicense(string licenseKey) => SyncfusionLicenseProvider.licenseKey = licenseKey;
    }
}
