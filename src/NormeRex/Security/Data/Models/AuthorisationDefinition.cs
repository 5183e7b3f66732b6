using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Security.Data.Models
{
    /// <summary> An authorisation definition (an area of the program) with its operations. </summary>
    public class AuthorisationDefinition
    {
        public AuthorisationDefinition(string id, string name, IEnumerable<AuthorisationOperation> operations)
        {
            Id = id;
            Name = name;
            Operations = operations.ToList();
        }

        public string Id { get; private set; }
        public string Name { get; private set; }
        public IEnumerable<AuthorisationOperation> Operations { get; private set; }

        public virtual AuthorisationDefinition DeepClone()
        {
            return new AuthorisationDefinition(Id, Name, Operations.Select(operation => operation.DeepClone()));
        }
    }
}
