namespace NormeRex.Security.Data.Models
{
    using System.Xml.Serialization;

    [System.Serializable]
    [XmlType(AnonymousType = true)]
    public class AuthorisationGroupsGroup
    {
        [XmlElement("Definition")]
        public AuthorisationGroupsGroupDefinition[] Definition { get; set; }

        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Description { get; set; }

        /// <summary> Comma separated ids of the signature reasons the group may sign protocols with. </summary>
        [XmlAttribute]
        public string SigningRightsProtocol { get; set; }

        /// <summary> Comma separated ids of the signature reasons the group may sign results with. </summary>
        [XmlAttribute]
        public string SigningRightsResults { get; set; }
    }
}
