/*
 * Holds an authorisation group's id, name and description, each set once by the constructor and
 * read-only afterwards.
 */
namespace NormeRex.PlugIns.Interfaces.Security
{
  public class AuthorisationGroupTitle
  {
    public string Id { get; private set; }
    public string Name { get; private set; }
    public string Description { get; private set; }

    public AuthorisationGroupTitle(string id, string name, string description)
    {
      Id = id;
      Name = name;
      Description = description;
    }

    /// <summary>
    /// Returns only Name, so string conversion shows the name.
    /// </summary>
    public override string ToString()
    {
      return Name;
    }
  }
}
