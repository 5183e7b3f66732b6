/*
 * Holds the provider assembly path and class name that AdminData reads to load its plugin, plus a
 * splash screen duration.
 */
namespace NormeRex.Common.Desktop.Configuration
{
    public class NormeRexConfiguration
    {
        public NormeRexConfiguration()
        {
        }

        public string AdminDataProviderClass { get; set; }

        public string AdminDataProviderAssembly { get; set; }

        public int SplashScreenDuration { get; set; }
    }
}
