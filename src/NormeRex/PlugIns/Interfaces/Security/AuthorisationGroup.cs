using System.Collections.Generic;
using System.Linq;

namespace NormeRex.PlugIns.Interfaces.Security
{
  public abstract class AuthorisationGroup
  {
    /// <summary>
    /// Using this would be a memberinit unable to be made unless a constructor is defined.
    /// </summary>
    public string Id { get; private set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public IEnumerable<AuthorisationDefinition> Definitions { get; private set; }

    public abstract AuthorisationGroup DeepClone();

    protected AuthorisationGroup(string id, string name, string description, IEnumerable<AuthorisationDefinition> definitions)
    {
      // Copies into a new list so later changes to the caller's sequence are not seen here. A null
      // sequence throws ArgumentNullException.
      Definitions = definitions.ToList();
      Description = description;
      Name = name;
      Id = id;
    }
  }
}
