/*
 * Adds write methods to the read-only gateway, one for each configuration set it reads: system,
 * users, registry, authorisation groups, authorisation definitions and signature definitions.
 * System and registry writes take the same lowercase configuration model type.
 */
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.Data.Interfaces
{
    /// <summary>
    /// Defines gateway interface for reading/writing necessary configuration data
    /// </summary>
    public interface IConfigurationGateway: IConfigurationReadonlyGateway
    {
        void WriteSystemConfiguration(configuration configuration);

        void WriteUsersConfiguration(Users users);

        void WriteRegistryConfiguration(configuration configuration);

        void WriteAuthorisationGroups(AuthorisationGroups groups);

        void WriteAuthorisationDefinitions(AuthorisationDefinitions definitions);

        void WriteSignatureDefinitions(ElectronicSignatureDefinitions definitions);
    }
}
