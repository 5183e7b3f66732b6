namespace NormeRex.Data.Xml {
    
    
    /// <summary>
    /// An expression of a quality control observation whose value is shown in the report.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ObservationSettingsEvaluation {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Expression { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Description { get; set; }
    }
}
