namespace NormeRex.Security.Data.Models
{
    using System.Xml.Serialization;

    [System.Serializable]
    [XmlType(AnonymousType = true)]
    public class AuthorisationGroupsGroupDefinition
    {
        [XmlElement("Operation")]
        public AuthorisationGroupsGroupDefinitionOperation[] Operation { get; set; }

        [XmlAttribute]
        public string Id { get; set; }
    }
}
