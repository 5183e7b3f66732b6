namespace NormeRex.Security.Data.Models
{
    using System.Xml.Serialization;

    [System.Serializable]
    [XmlType(AnonymousType = true)]
    public class AuthorisationGroupsGroupDefinitionOperation
    {
        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public bool Value { get; set; }
    }
}
