namespace NormeRex.Security.Data.Models
{
    using System.Xml.Serialization;

    [System.Serializable]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class AuthorisationDefinitions
    {
        [XmlElement("Definition")]
        public AuthorisationDefinitionsDefinition[] Definition { get; set; }
    }
}
