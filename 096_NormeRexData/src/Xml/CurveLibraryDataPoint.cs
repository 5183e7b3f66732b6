namespace NormeRex.Data.Xml {
    
    
    /// <summary>
    /// A point of a library curve's calibration data.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class CurveLibraryDataPoint {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double X { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double Y { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double Error { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ErrorSpecified { get; set; }
    }
}
