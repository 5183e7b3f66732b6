namespace NormeRex.Data.Xml {
    
    
    /// <summary>
    /// A rule of a quality control observation: its expression passes when it evaluates to a non-zero value.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ObservationSettingsRule {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Expression { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Description { get; set; }
    }
}
