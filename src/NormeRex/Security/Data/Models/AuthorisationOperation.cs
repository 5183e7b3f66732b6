namespace NormeRex.Security.Data.Models
{
    /// <summary> An operation of an authorisation definition, and whether a group may perform it. </summary>
    public class AuthorisationOperation
    {
        public AuthorisationOperation(string id, string name, string description, bool value)
        {
            Id = id;
            Name = name;
            Description = description;
            Value = value;
        }

        public string Id { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        public bool Value { get; set; }

        public virtual AuthorisationOperation DeepClone()
        {
            return new AuthorisationOperation(Id, Name, Description, Value);
        }
    }
}
