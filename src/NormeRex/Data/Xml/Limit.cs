namespace NormeRex.Data.Xml {
    
    
    /// <summary>
    /// How many of the quality control files are analyzed, and which ones first.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class Limit {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public OrderBy OrderBy { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Number { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NumberSpecified { get; set; }
    }
}
