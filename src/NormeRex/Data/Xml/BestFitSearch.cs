namespace NormeRex.Data.Xml {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/bestfitsearch")]
    public class BestFitSearch : object, System.ComponentModel.INotifyPropertyChanged {
        
        private Method[] methodField;
        
        private string scoreMethodField;
        
        private string scoreMethodNameField;
        
        private string scoreMethodTypeField;
        
        private string weightCSVField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Method")]
        public Method[] Method {
            get {
                return this.methodField;
            }
            set {
                this.methodField = value;
                this.RaisePropertyChanged("Method");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ScoreMethod {
            get {
                return this.scoreMethodField;
            }
            set {
                this.scoreMethodField = value;
                this.RaisePropertyChanged("ScoreMethod");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ScoreMethodName {
            get {
                return this.scoreMethodNameField;
            }
            set {
                this.scoreMethodNameField = value;
                this.RaisePropertyChanged("ScoreMethodName");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ScoreMethodType {
            get {
                return this.scoreMethodTypeField;
            }
            set {
                this.scoreMethodTypeField = value;
                this.RaisePropertyChanged("ScoreMethodType");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string WeightCSV {
            get {
                return this.weightCSVField;
            }
            set {
                this.weightCSVField = value;
                this.RaisePropertyChanged("WeightCSV");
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
