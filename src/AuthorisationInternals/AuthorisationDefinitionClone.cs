/*
 * Provides a concrete definition type whose DeepClone rebuilds the definition, asking each of its
 * operations to clone itself.
 */
namespace AuthorisationInternals
{
    using System.Linq; 
    using NormeRex.Security.Data.Models;

    internal class AuthorisationDefinitionClone : AuthorisationDefinition
    {

        public AuthorisationDefinitionClone(
            string id,
            string name,
            System.Collections.Generic.IEnumerable<AuthorisationOperation> operations
            ) : base(id, name, operations)
        {
        }

        public override AuthorisationDefinition DeepClone()
        {
            // Select is deferred, so operation clones are created only when the resulting sequence
            // is enumerated.
            return new AuthorisationDefinitionClone(this.Id, this.Name, this.Operations.Select(operation => operation.DeepClone()));
        }
    }
}
