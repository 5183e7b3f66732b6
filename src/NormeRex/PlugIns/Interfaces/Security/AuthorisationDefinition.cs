using System.Collections.Generic;
using System.Linq;

namespace NormeRex.PlugIns.Interfaces.Security
{
  public abstract class AuthorisationDefinition
  {
    /// <summary>
    /// Using this would be a memberinit unable to be made unless a constructor is defined.
    /// </summary>
    public string Id { get; private set; }
    public string Name { get; private set; }
    public IEnumerable<AuthorisationOperation> Operations { get; private set; }

    public abstract AuthorisationDefinition DeepClone();

    protected AuthorisationDefinition(string id, string name, IEnumerable<AuthorisationOperation> operations)
    {
      // Takes a snapshot of the operations at construction, and a null sequence throws. ToList
      // copies references only, so the operation objects themselves stay shared with the caller.
      Operations = operations.ToList();
      Name = name;
      Id = id;
    }
  }
}
