/*
 * Provides a concrete operation type whose DeepClone builds a new instance from the same four
 * values.
 */
namespace AuthorisationInternals
{
    using NormeRex.Security.Data.Models;

    internal class AuthorisationOperationClone : AuthorisationOperation
    {

        public AuthorisationOperationClone(
            string id,
            string name,
            string description,
            bool value
            ) : base(id, name, description, value)
        {
        }

        public override AuthorisationOperation DeepClone()
        {
            // Strings and a bool are immutable, so this copy shares nothing mutable with the
            // source.
            return new AuthorisationOperationClone(this.Id, this.Name, this.Description, this.Value);
        }
    }
}
