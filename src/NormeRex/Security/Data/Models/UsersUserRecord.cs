namespace NormeRex.Security.Data.Models
{
    using System.Xml.Serialization;

    /// <summary> An earlier password of a user. </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true)]
    public class UsersUserRecord
    {
        [XmlAttribute]
        public string Password { get; set; }
    }
}
