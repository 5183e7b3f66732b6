namespace NormeRex.Security.Data.Models
{
    using System.Xml.Serialization;

    [System.Serializable]
    [XmlType(AnonymousType = true)]
    public class AuthorisationDefinitionsDefinitionOperation
    {
        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Description { get; set; }
    }
}
