namespace NormeRex.Data.Xml {
    
    
    /// <summary>
    /// The settings a library curve keeps of the transform that fitted it.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class CurveTransformSettings {
        
        /// <summary>
        /// The units of the fitted values.
        /// </summary>
        public string Units { get; set; }

        /// <summary>
        /// The fit method, by the curve fit factory's name.
        /// </summary>
        public string FactoryFitMethod { get; set; }

        /// <summary>
        /// The weighting, by the curve fit factory's name (empty for none).
        /// </summary>
        public string FactoryWeightMethod { get; set; }
    }
}
