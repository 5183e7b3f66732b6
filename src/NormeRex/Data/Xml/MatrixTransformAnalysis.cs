namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis", IsNullable=false)]
    public partial class MatrixTransformAnalysis {
        
        private RawMatrix[] rawField;
        
        private MatrixSettings[] matricesField;
        
        private MatrixTransformAnalysisTransforms transformsField;
        
        private MatrixTransformAnalysisReport reportField;

        private MatrixTransformAnalysisMacro[] macrosField;
        
        public MatrixTransformAnalysis() {
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Matrix", IsNullable=false)]
        public RawMatrix[] Raw {
            get {
                return this.rawField;
            }
            set {
                this.rawField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Matrix", IsNullable=false)]
        public MatrixSettings[] Matrices {
            get {
                return this.matricesField;
            }
            set {
                this.matricesField = value;
            }
        }
        
        /// <remarks/>
        public MatrixTransformAnalysisTransforms Transforms {
            get {
                return this.transformsField;
            }
            set {
                this.transformsField = value;
            }
        }
        
        /// <remarks/>
        public MatrixTransformAnalysisReport Report {
            get {
                return this.reportField;
            }
            set {
                this.reportField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Macro", IsNullable=false)]
        public MatrixTransformAnalysisMacro[] Macros {
            get {
                return this.macrosField;
            }
            set {
                this.macrosField = value;
            }
        }
        
        /// <summary>
        /// The containers analysed, 1-based and comma separated ("1,3"); none: all.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ContainerSubset { get; set; }
    }
}
