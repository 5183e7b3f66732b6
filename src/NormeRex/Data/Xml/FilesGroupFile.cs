namespace NormeRex.Data.Xml {
    
    /// <summary>
    /// A precanned file: its path under the precanned folder and, where it differs, under the data root.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class FilesGroupFile {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Source { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Destination { get; set; }
    }
}
