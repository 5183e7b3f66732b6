namespace NormeRex.Data.Xml {
    
    
    /// <summary>
    /// The settings a library curve keeps of the transform that fitted it.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class CurveTransformSettings : IChartAxisTypeSettings {
        
        /// <summary>
        /// The units of the fitted values.
        /// </summary>
        public string Units { get; set; }

        /// <summary>
        /// Whether samples are read off the curve by their replicates' average or replicate by replicate.
        /// </summary>
        public CurveTransformSettingsCalculateFrom CalculateFrom { get; set; }

        /// <summary>The curve fit factory's name of the fit method.</summary>
        public string FactoryFitMethod { get; set; }

        /// <summary>The curve fit factory's name of the weighting (empty: none).</summary>
        public string FactoryWeightMethod { get; set; }

        /// <summary>The fit method as shown.</summary>
        public string FitMethodDisplayName { get; set; }

        /// <summary>The inverse equation of a custom fit.</summary>
        public string EquationInverse { get; set; }

        /// <summary>Which calibrators the curve was fitted with.</summary>
        public CurveTransformSettingsFitToStandard FitToStandard { get; set; }

        /// <remarks/>
        public double WeightInfinityReplacementFiniteMaxFactor { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WeightInfinityReplacementFiniteMaxFactorSpecified { get; set; }

        /// <remarks/>
        public CurveTransformSettingsWeightInfinityResolution WeightInfinityResolution { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WeightInfinityResolutionSpecified { get; set; }

        /// <remarks/>
        public string XAxisTitle { get; set; }

        /// <remarks/>
        public CurveLibraryChartAxisType XAxisType { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool XAxisTypeSpecified { get; set; }

        /// <remarks/>
        public CurveLibraryFitLogType XTransform { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool XTransformSpecified { get; set; }

        /// <remarks/>
        public string YAxisTitle { get; set; }

        /// <remarks/>
        public CurveLibraryChartAxisType YAxisType { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YAxisTypeSpecified { get; set; }

        /// <remarks/>
        public CurveLibraryFitLogType YTransform { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YTransformSpecified { get; set; }

        /// <summary>The name of the calibrators' sample type.</summary>
        public string StandardSampleName { get; set; }

        /// <summary>The colour the calibrators are drawn in.</summary>
        public string StandardSampleColour { get; set; }

        /// <summary>The constraints on the fit's parameters.</summary>
        public Constraint[] FitConstraints { get; set; }

        /// <summary>The transform the curve was fitted by.</summary>
        public ClassName? TransformType { get; set; }

        ChartAxisType IChartAxisTypeSettings.XAxisType => XAxisType == CurveLibraryChartAxisType.Linear ? ChartAxisType.Linear : ChartAxisType.Logarithmic;

        ChartAxisType IChartAxisTypeSettings.YAxisType => YAxisType == CurveLibraryChartAxisType.Linear ? ChartAxisType.Linear : ChartAxisType.Logarithmic;
    }
}
