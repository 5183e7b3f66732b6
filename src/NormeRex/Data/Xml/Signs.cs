namespace NormeRex.Data.Xml
{
    using System.Xml.Serialization;

    /// <summary> A document's electronic signatures file: its signatures and the checksum over them. </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class Signs
    {
        [XmlElement("Sign")]
        public SignsSign[] Sign { get; set; }

        public string CheckSum { get; set; }
    }
}
