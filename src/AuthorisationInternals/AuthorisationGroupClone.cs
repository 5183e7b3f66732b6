/*
 * Provides a concrete group type whose DeepClone copies the id, name, description and both
 * signing-rights strings, and rebuilds the definition list by calling DeepClone on each
 * definition.
 */
namespace AuthorisationInternals
{
    using System.Linq;
    using NormeRex.Security.Data.Models;

    internal class AuthorisationGroupClone : AuthorisationGroup
    {

        public AuthorisationGroupClone(
            string id,
            string name,
            string description,
            string signingRightsProtocol,
            string signingRightsResults,
            System.Collections.Generic.IEnumerable<AuthorisationDefinition> definitions
            ) : base(id, name, description, signingRightsProtocol, signingRightsResults, definitions)
        {
        }

        public override AuthorisationGroup DeepClone()
        {
            // The strings are passed through unchanged because they are immutable; only the
            // definitions get new instances, and the Select creates them only when the sequence is
            // enumerated.
            return new AuthorisationGroupClone(this.Id, this.Name, this.Description, this.SigningRightsProtocol, this.SigningRightsResults, this.Definitions.Select(definition => definition.DeepClone()));
        }
    }
}
