namespace NormeRex.Security.Data.Models
{
    /// <summary> Id, name and description of an authorisation group. </summary>
    public class AuthorisationGroupTitle
    {
        public AuthorisationGroupTitle(string id, string name, string description)
        {
            Id = id;
            Name = name;
            Description = description;
        }

        public string Id { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
