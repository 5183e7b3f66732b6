namespace NormeRex.Data.Xml {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class UncommonDosesSettingsData : object, System.ComponentModel.INotifyPropertyChanged {
        
        private UncommonDosesSettingsDataContainer[] containerField;
        
        private bool useCommonContainerField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Container")]
        public UncommonDosesSettingsDataContainer[] Container {
            get {
                return this.containerField;
            }
            set {
                this.containerField = value;
                this.RaisePropertyChanged("Container");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool UseCommonContainer {
            get {
                return this.useCommonContainerField;
            }
            set {
                this.useCommonContainerField = value;
                this.RaisePropertyChanged("UseCommonContainer");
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
