using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Security.Data.Models
{
    /// <summary> An authorisation group: the operations its members may perform and the reasons they may sign with. </summary>
    public class AuthorisationGroup
    {
        public AuthorisationGroup(string id, string name, string description, string signingRightsProtocol, string signingRightsResults, IEnumerable<AuthorisationDefinition> definitions)
        {
            Id = id;
            Name = name;
            Description = description;
            SigningRightsProtocol = signingRightsProtocol;
            SigningRightsResults = signingRightsResults;
            Definitions = definitions.ToList();
        }

        public string Id { get; private set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string SigningRightsProtocol { get; set; }
        public string SigningRightsResults { get; set; }
        public IEnumerable<AuthorisationDefinition> Definitions { get; private set; }

        public virtual AuthorisationGroup DeepClone()
        {
            return new AuthorisationGroup(Id, Name, Description, SigningRightsProtocol, SigningRightsResults, Definitions.Select(definition => definition.DeepClone()));
        }
    }
}
