namespace NormeRex.Data.Xml
{
    using System.Xml.Serialization;

    /// <summary> One electronic signature of a document's signatures file (Signs). </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true)]
    public class SignsSign
    {
        [XmlAttribute]
        public string UserName { get; set; }

        [XmlAttribute]
        public string UserId { get; set; }

        [XmlAttribute]
        public string DateTime { get; set; }

        [XmlAttribute]
        public string ReasonId { get; set; }

        [XmlAttribute]
        public string Description { get; set; }
    }
}
