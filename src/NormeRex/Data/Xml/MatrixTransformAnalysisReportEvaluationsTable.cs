namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class EvaluationsTableReport : ReportItemBase {
        
        private bool includeHeaderField;
        
        private bool includeHeaderFieldSpecified;
        
        private bool includeExpressionField;
        
        private bool includeExpressionFieldSpecified;
        
        private bool includeDescriptionField;
        
        private bool includeDescriptionFieldSpecified;
        
        private string headerDescriptionField;
        
        private string headerResultsField;
        
        public EvaluationsTableReport() {
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IncludeHeader {
            get {
                return this.includeHeaderField;
            }
            set {
                this.includeHeaderField = value;
                this.RaisePropertyChanged("IncludeHeader");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncludeHeaderSpecified {
            get {
                return this.includeHeaderFieldSpecified;
            }
            set {
                this.includeHeaderFieldSpecified = value;
                this.RaisePropertyChanged("IncludeHeaderSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IncludeExpression {
            get {
                return this.includeExpressionField;
            }
            set {
                this.includeExpressionField = value;
                this.RaisePropertyChanged("IncludeExpression");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncludeExpressionSpecified {
            get {
                return this.includeExpressionFieldSpecified;
            }
            set {
                this.includeExpressionFieldSpecified = value;
                this.RaisePropertyChanged("IncludeExpressionSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IncludeDescription {
            get {
                return this.includeDescriptionField;
            }
            set {
                this.includeDescriptionField = value;
                this.RaisePropertyChanged("IncludeDescription");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncludeDescriptionSpecified {
            get {
                return this.includeDescriptionFieldSpecified;
            }
            set {
                this.includeDescriptionFieldSpecified = value;
                this.RaisePropertyChanged("IncludeDescriptionSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string HeaderDescription {
            get {
                return this.headerDescriptionField;
            }
            set {
                this.headerDescriptionField = value;
                this.RaisePropertyChanged("HeaderDescription");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string HeaderResults {
            get {
                return this.headerResultsField;
            }
            set {
                this.headerResultsField = value;
                this.RaisePropertyChanged("HeaderResults");
            }
        }
    }
}
