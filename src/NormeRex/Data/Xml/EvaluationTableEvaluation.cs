namespace NormeRex.Data.Xml {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class EvaluationTableEvaluation : object, System.ComponentModel.INotifyPropertyChanged, IExpressionTableItem {
        
        private NumericalFormatting numericalFormattingField;
        
        private Rule[] reportLabelsField;
        
        private string matrixIdField;
        
        private string expressionField;
        
        private string descriptionField;
        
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
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string MatrixId {
            get {
                return this.matrixIdField;
            }
            set {
                this.matrixIdField = value;
                this.RaisePropertyChanged("MatrixId");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Expression {
            get {
                return this.expressionField;
            }
            set {
                this.expressionField = value;
                this.RaisePropertyChanged("Expression");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
                this.RaisePropertyChanged("Description");
            }
        }
        
        /// <remarks>The name the evaluation's result is published under as an analysis variable.</remarks>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name { get; set; }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
