/*
 * Describes one authorisation operation whose id, name and description are fixed at construction,
 * while its Value can still be changed.
 */
namespace NormeRex.PlugIns.Interfaces.Security
{
  public abstract class AuthorisationOperation
  {
    public string Id { get; private set; }
    public string Name { get; private set; }
    public string Description { get; private set; }
    /// <summary>
    /// This is the only member with a public setter.
    /// </summary>
    public bool Value { get; set; }

    /// <summary>
    /// Abstract, so each subclass supplies its own copy.
    /// </summary>
    public abstract AuthorisationOperation DeepClone();

    protected AuthorisationOperation(string id, string name, string description, bool value)
    {
      Value = value;
      Description = description;
      Name = name;
      Id = id;
    }
  }
}
