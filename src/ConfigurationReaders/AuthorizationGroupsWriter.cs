/*
 * Writes authorisation groups to the configuration gateway once the base class hands it a
 * configuration, choosing between the extended configuration's groups and the embedded defaults.
 */
using System.Linq;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;

namespace ConfigurationReaders
{
  internal class AuthorizationGroupsWriter : ConfigurationWriterBase
  {
    private readonly IConfigurationGateway _configurationGateway;

    public AuthorizationGroupsWriter(IConfigurationGateway configurationGateway)
    {
      _configurationGateway = configurationGateway ?? throw new System.ArgumentNullException(nameof(configurationGateway));
    }


    private IConfigurationGateway ConfigurationGateway => _configurationGateway;

    protected override void WriteSettings()
    {
      var extended = Configuration.Extended;
      // Embedded groups are used when IgnoreData is set, when AuthorisationGroups or its Group
      // list is null, or when that list is empty.
      AuthorisationGroups authorisationGroups = !extended.IgnoreData
          && extended.AuthorisationGroups?.Group != null && extended.AuthorisationGroups.Group.Any()
        ? extended.AuthorisationGroups
        : EmbeddedConfigurationGateway.ReadAuthorisationGroups();

      ConfigurationGateway.WriteAuthorisationGroups(authorisationGroups);
    }
  }
}
