namespace NormeRex.Data.Xml {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class EvaluationResults : object, System.ComponentModel.INotifyPropertyChanged {
        
        private EvaluationResultsFlagged flaggedField;
        
        private EvaluationResultsVariable[] transformOutputVariablesField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public EvaluationResultsFlagged Flagged {
            get {
                return this.flaggedField;
            }
            set {
                this.flaggedField = value;
                this.RaisePropertyChanged("Flagged");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Variable", IsNullable=false)]
        public EvaluationResultsVariable[] TransformOutputVariables {
            get {
                return this.transformOutputVariablesField;
            }
            set {
                this.transformOutputVariablesField = value;
                this.RaisePropertyChanged("TransformOutputVariables");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        
        /// <summary>
        /// The protocol the results were evaluated with.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("assay")]
        public assay Assay { get; set; }
        
        /// <summary>
        /// The measurements evaluated, as pad text (PMC).
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute()]
        public string RawData { get; set; }

        /// <remarks>The transforms' output properties (EvaluationResultsHelper writes them).</remarks>
        [System.Xml.Serialization.XmlArrayItemAttribute("Value", IsNullable=false)]
        public EvaluationResultsValue[] TransformOutputValues { get; set; }

        /// <remarks>The expressions left for later calculation (report placeholders; EvaluationResultsHelper writes them, ReportPlaceholdersReplacer reads them).</remarks>
        [System.Xml.Serialization.XmlArrayItemAttribute("Expression", IsNullable=false)]
        public EvaluationResultsExpression[] UncalculatedExpressions { get; set; }
    }
}
