namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class MatrixSettings {
        
        private NumericalFormatting numericalFormattingField;
        
        private MatrixReportContents reportContentsField;
        
        private string idField;
        
        private string nameField;
        
        private RawMatrixType typeField;
        
        private string unitsField;
        
        public MatrixSettings() {
        }
        
        /// <remarks/>
        public NumericalFormatting NumericalFormatting {
            get {
                return this.numericalFormattingField;
            }
            set {
                this.numericalFormattingField = value;
            }
        }
        
        /// <remarks/>
        public MatrixReportContents ReportContents {
            get {
                return this.reportContentsField;
            }
            set {
                this.reportContentsField = value;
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
        public RawMatrixType Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Units {
            get {
                return this.unitsField;
            }
            set {
                this.unitsField = value;
            }
        }
        
        /// <remarks>The matrix's sample report label rules (the cell evaluators label the sample table's cells by them).</remarks>
        [System.Xml.Serialization.XmlArrayItemAttribute("Rule", IsNullable=false)]
        public SampleReportLabelRule[] SampleReportLabel { get; set; }
    }
}
