namespace NormeRex.Security.Data.Models
{
    using System.Xml.Serialization;

    [System.Serializable]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class ElectronicSignatureDefinitions
    {
        [XmlElement("Reason")]
        public ElectronicSignatureDefinitionsReason[] Reason { get; set; }
    }
}
