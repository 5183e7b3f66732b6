// Stand-in for Syncfusion.Licensing: the key registration the programs call before showing Syncfusion controls.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        /// <summary>The stand-in controls check no key: the registration has no effect.</summary>
        public static void RegisterLicense(string licenseKey)
        {
        }
    }
}
