using NormeRex.ImportMethods.Event;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Licensing;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Saam;
using NormeRex.Desktop.Configuration;
using NormeRex.Desktop.Logging;

namespace NormeRex.ImportMethods.Event
{
    /// <summary>
    /// Dependency set used only for event-script imports. Each registration is made in the
    /// constructor, so a new instance is ready to resolve as soon as it is built.
    /// </summary>
    internal class Container : DependencyContainer
    {
        public Container()
        {
            RegisterSingleton<ISaamProvider, SaamProviderMock>();
            RegisterSingleton<LicenseOperatorMock>();
            RegisterSingleton<ILicenseFeatures, LicenseOperatorMock>();
            RegisterSingleton<ILicenseValidator, LicenseOperatorMock>();
            RegisterSingleton<INormeRexDesktopLocations, MADLocations>();
            RegisterSingleton<IPrimitiveStorage, RegistryStorage>();
            RegisterSingleton<ILog, Log>();
        }
    }
}
