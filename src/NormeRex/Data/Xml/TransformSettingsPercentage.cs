namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class TransformSettingsPercentage {
        
        public TransformSettingsPercentage() {
        }
        
        private string p0Field;
        
        /// <remarks>The value (or expression) that maps to 0 %, read by the Percentage transform.</remarks>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string P0 {
            get {
                return this.p0Field;
            }
            set {
                this.p0Field = value;
            }
        }
        
        private string p100Field;
        
        /// <remarks>The value (or expression) that maps to 100 %, read by the Percentage transform.</remarks>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string P100 {
            get {
                return this.p100Field;
            }
            set {
                this.p100Field = value;
            }
        }
    }
}
