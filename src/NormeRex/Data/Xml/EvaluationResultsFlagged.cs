namespace NormeRex.Data.Xml {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class EvaluationResultsFlagged : object, System.ComponentModel.INotifyPropertyChanged {
        
        private EvaluationResultsFlaggedPoints[] pointsField;
        
        private EvaluationResultsFlaggedPositions[] positionsField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Points")]
        public EvaluationResultsFlaggedPoints[] Points {
            get {
                return this.pointsField;
            }
            set {
                this.pointsField = value;
                this.RaisePropertyChanged("Points");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Positions")]
        public EvaluationResultsFlaggedPositions[] Positions {
            get {
                return this.positionsField;
            }
            set {
                this.positionsField = value;
                this.RaisePropertyChanged("Positions");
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
