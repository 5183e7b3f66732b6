namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class MatrixTransformAnalysisTransforms {
        
        private Transform[] transformField;
        
        public MatrixTransformAnalysisTransforms() {
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Transform")]
        public Transform[] Transform {
            get {
                return this.transformField;
            }
            set {
                this.transformField = value;
            }
        }
        
        /// <summary>
        /// The label a flagged (failed) value shows.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FlagLabel { get; set; }
    }
}
