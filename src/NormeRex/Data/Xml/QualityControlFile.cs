namespace NormeRex.Data.Xml {
    
    
    /// <summary>
    /// A results file named in the quality control settings.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class QualityControlFile {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Path { get; set; }
    }
}
