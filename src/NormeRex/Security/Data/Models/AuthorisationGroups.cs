namespace NormeRex.Security.Data.Models
{
    using System.Xml.Serialization;

    [System.Serializable]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class AuthorisationGroups
    {
        [XmlElement("Group")]
        public AuthorisationGroupsGroup[] Group { get; set; }
    }
}
