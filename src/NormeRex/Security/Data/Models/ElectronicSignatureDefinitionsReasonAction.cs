namespace NormeRex.Security.Data.Models
{
    using System.Xml.Serialization;

    [System.Serializable]
    [XmlType(AnonymousType = true)]
    public class ElectronicSignatureDefinitionsReasonAction
    {
        [XmlAttribute]
        public ActionType Type { get; set; }
    }
}
