namespace NormeRex.Security.Data.Models
{
    using System.Xml.Serialization;

    [System.Serializable]
    [XmlType(AnonymousType = true)]
    public class AuthorisationDefinitionsDefinition
    {
        [XmlElement("Operation")]
        public AuthorisationDefinitionsDefinitionOperation[] Operation { get; set; }

        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string Name { get; set; }
    }
}
