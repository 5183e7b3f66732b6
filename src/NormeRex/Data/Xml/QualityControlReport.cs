namespace NormeRex.Data.Xml {
    
    
    /// <summary>
    /// How the quality control observations are laid out in the report.
    /// </summary>
    [global::System.SerializableAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class QualityControlReport {
        
        /// <summary>
        /// Whether a page break is put between the observations.
        /// </summary>
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public bool SetPageBreaks { get; set; }
        
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public ObservationsArrangement Arrangement { get; set; }
        
        /// <summary>
        /// How the report's sheets are scaled when printed.
        /// </summary>
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public SheetPrintScaling SheetPrintScaling { get; set; }
    }
}
