namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class MatrixTransformAnalysisTransformsTransform : object, System.ComponentModel.INotifyPropertyChanged {
        
        private MatrixTransformAnalysisTransformsTransformMatrices matricesField;
        
        private MatrixTransformAnalysisTransformsTransformSettings settingsField;
        
        private MatrixTransformAnalysisTransformsTransformInclude includeField;
        
        private MatrixTransformAnalysisTransformsTransformReportContent reportContentField;
        
        private ClassName classNameField;
        
        public MatrixTransformAnalysisTransformsTransform() {
        }
        
        /// <remarks/>
        public MatrixTransformAnalysisTransformsTransformMatrices Matrices {
            get {
                return this.matricesField;
            }
            set {
                this.matricesField = value;
                this.RaisePropertyChanged("Matrices");
            }
        }
        
        /// <remarks/>
        public MatrixTransformAnalysisTransformsTransformSettings Settings {
            get {
                return this.settingsField;
            }
            set {
                this.settingsField = value;
                this.RaisePropertyChanged("Settings");
            }
        }
        
        /// <remarks/>
        public MatrixTransformAnalysisTransformsTransformInclude Include {
            get {
                return this.includeField;
            }
            set {
                this.includeField = value;
                this.RaisePropertyChanged("Include");
            }
        }
        
        /// <remarks/>
        public MatrixTransformAnalysisTransformsTransformReportContent ReportContent {
            get {
                return this.reportContentField;
            }
            set {
                this.reportContentField = value;
                this.RaisePropertyChanged("ReportContent");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ClassName ClassName {
            get {
                return this.classNameField;
            }
            set {
                this.classNameField = value;
                this.RaisePropertyChanged("ClassName");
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
