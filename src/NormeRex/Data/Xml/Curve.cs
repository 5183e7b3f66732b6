namespace NormeRex.Data.Xml {
    
    
    /// <summary>
    /// A curve file (".curve"): a fitted curve kept in a curve library, so that a later analysis
    /// can read its samples from it.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("Curve")]
    public partial class Curve {
        
        /// <summary>
        /// The settings of the transform the curve was fitted by (its units read by the interpolation
        /// transform's output matrix).
        /// </summary>
        public CurveTransformSettings TransformSettings { get; set; }

        /// <summary>
        /// The curve's description, as given when it was saved to the library.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The results file the curve was fitted in.
        /// </summary>
        public string CreatorFilePath { get; set; }

        /// <summary>
        /// The calibrators the curve was fitted to: each replicate's point and each calibrator's average.
        /// </summary>
        public CurveCalibrationData CalibrationData { get; set; }

        /// <summary>
        /// The transform output variables the fit gave, handed on by the library fit.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Variable")]
        public CurveVariable[] TransformOutputVariables { get; set; }

        /// <summary>
        /// The report elements (chart, tables, equation) of the fit, shown again by the library fit.
        /// </summary>
        public Report ReportContent { get; set; }

        /// <summary>
        /// The curve's name, shown as its series name where the curve is drawn.
        /// </summary>
        public string Name { get; set; }
    }
}
