namespace NormeRex.Data.Xml {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class CurveFitOutOfRange : object, System.ComponentModel.INotifyPropertyChanged {
        
        private CurveFitOutOfRangeLabel aboveField;
        
        private CurveFitOutOfRangeLabel belowField;
        
        /// <remarks/>
        public CurveFitOutOfRangeLabel Above {
            get {
                return this.aboveField;
            }
            set {
                this.aboveField = value;
                this.RaisePropertyChanged("Above");
            }
        }
        
        /// <remarks/>
        public CurveFitOutOfRangeLabel Below {
            get {
                return this.belowField;
            }
            set {
                this.belowField = value;
                this.RaisePropertyChanged("Below");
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
