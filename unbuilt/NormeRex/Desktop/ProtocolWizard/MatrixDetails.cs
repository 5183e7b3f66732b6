namespace NormeRex.Desktop.ProtocolWizard {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixdetails", AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.normerex.com/matrixdetails", IsNullable=false)]
    public class MatrixDetails {
        
        private MatrixDetailsDetectionTechnology detectionTechnologyField;
        
        private string idField;
        
        private string nameField;
        
        private MatrixDetailsType typeField;
        
        /// <remarks/>
        public MatrixDetailsDetectionTechnology DetectionTechnology {
            get {
                return this.detectionTechnologyField;
            }
            set {
                this.detectionTechnologyField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public MatrixDetailsType Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixdetails", AnonymousType=true)]
    public class MatrixDetailsDetectionTechnology {
        
        private string nameField;
        
        private MatrixDetailsDetectionTechnologyFormatting formattingField;
        
        private byte precisionField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public MatrixDetailsDetectionTechnologyFormatting Formatting {
            get {
                return this.formattingField;
            }
            set {
                this.formattingField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte Precision {
            get {
                return this.precisionField;
            }
            set {
                this.precisionField = value;
            }
        }
    }
}
