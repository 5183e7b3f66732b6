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

        /// <summary>The fit method as the curve fit factory names it.</summary>
        public string FactoryFitMethod { get; set; }

        /// <summary>The weighting as the curve fit factory names it.</summary>
        public string FactoryWeightMethod { get; set; }

        /// <summary>The log transform of the X values.</summary>
        public CurveLibraryFitLogType XTransform { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool XTransformSpecified { get; set; }

        /// <summary>The log transform of the Y values.</summary>
        public CurveLibraryFitLogType YTransform { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YTransformSpecified { get; set; }
    }
}
