namespace NormeRex.Data.Xml {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class MatrixTransformAnalysisMatrixRule {
        
        private string conditionField;
        
        private string labelField;
        
        private RuleSymbol symbolField;
        
        private bool symbolFieldSpecified;
        
        private string backColourField;
        
        private string foreColourField;
        
        private string typesField;
        
        private bool highlightTableRowField;
        
        private bool highlightTableRowFieldSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Condition {
            get {
                return this.conditionField;
            }
            set {
                this.conditionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Label {
            get {
                return this.labelField;
            }
            set {
                this.labelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public RuleSymbol Symbol {
            get {
                return this.symbolField;
            }
            set {
                this.symbolField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SymbolSpecified {
            get {
                return this.symbolFieldSpecified;
            }
            set {
                this.symbolFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string BackColour {
            get {
                return this.backColourField;
            }
            set {
                this.backColourField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ForeColour {
            get {
                return this.foreColourField;
            }
            set {
                this.foreColourField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Types {
            get {
                return this.typesField;
            }
            set {
                this.typesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool HighlightTableRow {
            get {
                return this.highlightTableRowField;
            }
            set {
                this.highlightTableRowField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HighlightTableRowSpecified {
            get {
                return this.highlightTableRowFieldSpecified;
            }
            set {
                this.highlightTableRowFieldSpecified = value;
            }
        }
    }
}
