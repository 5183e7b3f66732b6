namespace NormeRex.Data.Xml {
    
    
    /// <summary>
    /// The calibrators' points a library curve was fitted to, and their averages (with their errors).
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class CurveCalibrationData {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Point")]
        public CurveLibraryDataPoint[] Points { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Point")]
        public CurveLibraryDataPoint[] AveragePoints { get; set; }
    }
}
