/*
 * Reads each configuration set the security data needs and returns the model objects. System and
 * registry reads yield the same configuration type, so only the method called tells them apart.
 */
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.Data.Interfaces
{
    /// <summary>
    /// Defines gateway interface for reading necessary configuration data
    /// </summary>
    public interface IConfigurationReadonlyGateway
    {
        configuration ReadSystemConfiguration();

        Users ReadUsersConfiguration();

        configuration ReadRegistryConfiguration();

        AuthorisationGroups ReadAuthorisationGroups();

        AuthorisationDefinitions ReadAuthorisationDefinitions();

        ElectronicSignatureDefinitions ReadSignatureDefinitions();
    }
}
