namespace NormeRex.Data.Xml {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class Rule : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string conditionField;
        
        private string labelField;
        
        private RuleSymbol symbolField;
        
        private bool symbolFieldSpecified;
        
        private string backColourField;
        
        private string foreColourField;
        
        private bool highlightTableRowField;
        
        private bool highlightTableRowFieldSpecified;
        
        public Rule() {
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Condition {
            get {
                return this.conditionField;
            }
            set {
                this.conditionField = value;
                this.RaisePropertyChanged("Condition");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Label {
            get {
                return this.labelField;
            }
            set {
                this.labelField = value;
                this.RaisePropertyChanged("Label");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public RuleSymbol Symbol {
            get {
                return this.symbolField;
            }
            set {
                this.symbolField = value;
                this.RaisePropertyChanged("Symbol");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SymbolSpecified {
            get {
                return this.symbolFieldSpecified;
            }
            set {
                this.symbolFieldSpecified = value;
                this.RaisePropertyChanged("SymbolSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string BackColour {
            get {
                return this.backColourField;
            }
            set {
                this.backColourField = value;
                this.RaisePropertyChanged("BackColour");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ForeColour {
            get {
                return this.foreColourField;
            }
            set {
                this.foreColourField = value;
                this.RaisePropertyChanged("ForeColour");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool HighlightTableRow {
            get {
                return this.highlightTableRowField;
            }
            set {
                this.highlightTableRowField = value;
                this.RaisePropertyChanged("HighlightTableRow");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HighlightTableRowSpecified {
            get {
                return this.highlightTableRowFieldSpecified;
            }
            set {
                this.highlightTableRowFieldSpecified = value;
                this.RaisePropertyChanged("HighlightTableRowSpecified");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
