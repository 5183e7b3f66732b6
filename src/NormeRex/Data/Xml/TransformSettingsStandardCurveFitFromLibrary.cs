namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class TransformSettingsStandardCurveFitFromLibrary {
        
        public TransformSettingsStandardCurveFitFromLibrary() {
        }
        
        /// <summary>
        /// The library curve file (".curve") the transform interpolates on.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string CurveFilePath { get; set; }
    }
}
