namespace NormeRex.Security.Data.Models
{
    using System.Xml.Serialization;

    /// <summary> One appSettings entry of the security configuration file. </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true)]
    public class add
    {
        [XmlAttribute]
        public string key { get; set; }

        [XmlAttribute]
        public string value { get; set; }
    }
}
