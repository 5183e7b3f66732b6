/*
 * Registers the logging, logger configuration, log initialisation, primitive storage, desktop
 * locations and plug-in factory interfaces, each against one concrete type, through
 * RegisterSingleton.
 */
namespace Helpers
{
    #region Using Directives

    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.Logging;
    using NormeRex.Desktop.Configuration;
    using NormeRex.Desktop.Logging;
    using NormeRex.Factory;
    #endregion

    internal class AppDependencyContainer : NormeRex.DependencyContainer
    {
        public AppDependencyContainer()
        {
            // Registration runs in the constructor, so the container can resolve these interfaces
            // as soon as it is created; SyncServiceProgram depends on this when its static field
            // builds the container.
            RegisterSingleton<ILog, Log>();
            RegisterSingleton<ILoggerConfiguration, Log4NetConfiguration>();
            RegisterSingleton<ILogInitializer, LogInitializer>();
            RegisterSingleton<IPrimitiveStorage, RegistryStorage>();
            RegisterSingleton<INormeRexDesktopLocations, MADLocations>();
            RegisterSingleton<IPlugInFactory, NormeRex.Factory.PlugInFactory>();
        }
    }
}
