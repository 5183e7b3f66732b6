namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class TransformMatrices {
        
        private InputMatrix[] inputField;
        
        private OutputMatrix[] outputField;
        
        public TransformMatrices() {
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Matrix", IsNullable=false)]
        public InputMatrix[] Input {
            get {
                return this.inputField;
            }
            set {
                this.inputField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Matrix", IsNullable=false)]
        public OutputMatrix[] Output {
            get {
                return this.outputField;
            }
            set {
                this.outputField = value;
            }
        }
    }
}
