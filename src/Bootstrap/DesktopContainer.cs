/*
 * Dependency container that, on construction, registers desktop implementations for primitive
 * storage, desktop locations and the logging interfaces, each as a singleton.
 */
using NormeRex.DataCertification;
using NormeRex.Desktop.Configuration;
using NormeRex.Desktop.Logging;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Logging;

namespace Bootstrap
{
    internal class DesktopContainer : NormeRex.DependencyContainer
    {
        public DesktopContainer()
        {
            // Registrations happen in the constructor, so any new instance is fully populated
            // before it is returned.
            RegisterSingleton<IPrimitiveStorage, RegistryStorage>();
            RegisterSingleton<INormeRexDesktopLocations, MADLocations>();
            RegisterSingleton<ILog, Log>();
            RegisterSingleton<ILoggerConfiguration, Log4NetConfiguration>();
            RegisterSingleton<ILogInitializer, LogInitializer>();
        }
    }
}
