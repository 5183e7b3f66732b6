namespace NormeRex.Data.Xml {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class EvaluationTableEvaluation : object, System.ComponentModel.INotifyPropertyChanged {
        
        private NumericalFormatting numericalFormattingField;
        
        private Rule[] reportLabelsField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public NumericalFormatting NumericalFormatting {
            get {
                return this.numericalFormattingField;
            }
            set {
                this.numericalFormattingField = value;
                this.RaisePropertyChanged("NumericalFormatting");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Rule", IsNullable=false)]
        public Rule[] ReportLabels {
            get {
                return this.reportLabelsField;
            }
            set {
                this.reportLabelsField = value;
                this.RaisePropertyChanged("ReportLabels");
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
