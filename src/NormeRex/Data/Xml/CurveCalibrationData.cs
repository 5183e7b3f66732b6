namespace NormeRex.Data.Xml {
    
    
    /// <summary>
    /// The calibrators a library curve was fitted to.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class CurveCalibrationData {
        
        /// <summary>Each calibrator replicate's point.</summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Point")]
        public CurveLibraryDataPoint[] Points { get; set; }

        /// <summary>Each calibrator's average point, with its error.</summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Point")]
        public CurveLibraryDataPoint[] AveragePoints { get; set; }
    }

    /// <summary>
    /// A point of a library curve's calibrators.
    /// </summary>
    [System.SerializableAttribute()]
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

    /// <summary>
    /// A transform output variable a library curve keeps.
    /// </summary>
    [System.SerializableAttribute()]
    public partial class CurveVariable {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ReferenceName { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double Value { get; set; }
    }

    /// <summary>How samples are read off a library curve.</summary>
    public enum CurveTransformSettingsCalculateFrom {
        /// <summary>Once for each sample, by its replicates' average.</summary>
        Average,
        /// <summary>For each replicate.</summary>
        Replicates,
    }

    /// <summary>Which calibrator points a library curve is fitted to.</summary>
    public enum CurveTransformSettingsFitToStandard {
        /// <summary>Each calibrator's average (its replicates where the curve keeps no averages).</summary>
        Average,
        /// <summary>Each calibrator replicate.</summary>
        Replicates,
    }

    /// <summary>What becomes of an infinite weight.</summary>
    public enum CurveTransformSettingsWeightInfinityResolution {
        /// <summary>It is one.</summary>
        Ignore,
        /// <summary>It is the largest finite weight times the curve's factor.</summary>
        ReplaceWithFiniteMax,
    }

    /// <summary>The scale of a library curve's chart axis.</summary>
    public enum CurveLibraryChartAxisType {
        /// <remarks/>
        Linear,
        /// <remarks/>
        Logarithmic,
    }
}
