namespace NormeRex.Data.Xml {
    
    
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [global::System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class QualityControl : object, System.ComponentModel.INotifyPropertyChanged {
        
        private QualityControlFiles filesField;
        
        private ObservationSettings[] observationsField;
        
        private QualityControlReport reportField;
        
        private bool addQCContentToReportField;
        
        public QualityControl() {
            this.addQCContentToReportField = false;
        }
        
        /// <remarks/>
        public QualityControlFiles Files {
            get {
                return this.filesField;
            }
            set {
                this.filesField = value;
                this.RaisePropertyChanged("Files");
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlArrayItemAttribute("Observation", IsNullable=false)]
        public ObservationSettings[] Observations {
            get {
                return this.observationsField;
            }
            set {
                this.observationsField = value;
                this.RaisePropertyChanged("Observations");
            }
        }
        
        /// <remarks/>
        public QualityControlReport Report {
            get {
                return this.reportField;
            }
            set {
                this.reportField = value;
                this.RaisePropertyChanged("Report");
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        [global::System.ComponentModel.DefaultValueAttribute(false)]
        public bool AddQCContentToReport {
            get {
                return this.addQCContentToReportField;
            }
            set {
                this.addQCContentToReportField = value;
                this.RaisePropertyChanged("AddQCContentToReport");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
