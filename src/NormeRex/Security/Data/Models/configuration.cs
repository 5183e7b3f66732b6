namespace NormeRex.Security.Data.Models
{
    using System.Xml.Serialization;

    /// <summary> The security configuration file (.config style): its appSettings key/value pairs. </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class configuration
    {
        [XmlArray("appSettings")]
        [XmlArrayItem("add", IsNullable = false)]
        public add[] appSettings { get; set; }
    }
}
