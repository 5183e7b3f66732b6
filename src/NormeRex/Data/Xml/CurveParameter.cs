namespace NormeRex.Data.Xml {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    public enum CurveParameter {
        /// <summary>The default; XmlSerializer needs one.</summary>
        Default,

        /// <summary>The fit's coefficient of determination (the transform editor's default fit parameter).</summary>
        R2,
    }
}
