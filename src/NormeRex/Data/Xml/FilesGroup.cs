namespace NormeRex.Data.Xml {
    
    /// <summary>
    /// A group of precanned files; Features lists the licence features it needs (comma separated, "!" for not licensed).
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class FilesGroup {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("File")]
        public FilesGroupFile[] File { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Features { get; set; }
    }
}
