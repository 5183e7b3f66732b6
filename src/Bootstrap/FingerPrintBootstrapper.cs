/*
 * Console entry point that sets up logging, then makes sure a PC fingerprint exists through the
 * registry gateway. One shared container is built once, extended with certification types, and
 * every service is resolved from it.
 */
using NormeRex.DataCertification;

namespace Bootstrap
{
    internal class FingerPrintBootstrapper
    {
        static readonly NormeRex.PlugIns.IDependencyContainer container;

        static FingerPrintBootstrapper()
        {
            // The static constructor runs before Main, so the container is ready before any
            // resolve.
            container = new DesktopContainer().RegisterCertificationTypes();
        }

        private static NormeRex.PlugIns.IDependencyContainer Container => container;

        static NormeRex.DataCertification.Gateways.IRegistryGateway RegistryGateway => Container.Resolve<NormeRex.DataCertification.Gateways.IRegistryGateway>();

        static NormeRex.PlugIns.Logging.ILogInitializer LogInitializer => Container.Resolve<NormeRex.PlugIns.Logging.ILogInitializer>();

        static void Main(string[] args)
        {
            // Logging is initialized before any gateway call is made.
            LogInitializer.Init("FingerPrint");

            // Creating only when absent keeps an existing fingerprint, so repeated runs do not
            // replace it.
            if (!RegistryGateway.IsPcFingerPrintPresent())
            {
                RegistryGateway.CreatePcFingerPrint();
            }
        }
    }
}
