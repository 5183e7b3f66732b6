namespace NormeRex.Data.Xml
{
    using System.Xml.Serialization;

    /// <summary> The common resource references file (the references shared by all assays). </summary>
    [System.Serializable]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class ResourceReferences
    {
        [XmlElement("Reference")]
        public ResourceReferencesReference[] Reference { get; set; }
    }
}
