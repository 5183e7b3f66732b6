namespace NormeRex.Data.Xml {
    
    /// <summary>
    /// The precanned data files (Features.xml): groups of files, each group gated by licence features.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class Files {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Group")]
        public FilesGroup[] Group { get; set; }
    }
}
