/*
 * Bundles three dependencies behind one object: a read-only configuration gateway, registry
 * settings and access to log readers and writers.
 */
using NormeRex.Desktop.Security;
using NormeRex.Security.Data.Interfaces;

namespace NormeRex.Security.Files
{
    public interface ISecurityConfigurationSource
    {
        IConfigurationReadonlyGateway Gateway { get; }
        IRegistrySettings RegistrySettings { get; }
        ILogsAccess LogsAccess { get; }
    }
}
