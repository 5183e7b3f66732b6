namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class MatrixTransformAnalysisReportCurveOverlayCurve : object, System.ComponentModel.INotifyPropertyChanged {
        
        private CurveEvaluation[] evaluationsField;
        
        private int transformNumField;
        
        private bool transformNumFieldSpecified;
        
        private string filePathField;
        
        private string nameField;
        
        private int containerField;
        
        public MatrixTransformAnalysisReportCurveOverlayCurve() {
            this.containerField = -1;
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Evaluation", IsNullable=false)]
        public CurveEvaluation[] Evaluations {
            get {
                return this.evaluationsField;
            }
            set {
                this.evaluationsField = value;
                this.RaisePropertyChanged("Evaluations");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int TransformNum {
            get {
                return this.transformNumField;
            }
            set {
                this.transformNumField = value;
                this.RaisePropertyChanged("TransformNum");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TransformNumSpecified {
            get {
                return this.transformNumFieldSpecified;
            }
            set {
                this.transformNumFieldSpecified = value;
                this.RaisePropertyChanged("TransformNumSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FilePath {
            get {
                return this.filePathField;
            }
            set {
                this.filePathField = value;
                this.RaisePropertyChanged("FilePath");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
                this.RaisePropertyChanged("Name");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(-1)]
        public int Container {
            get {
                return this.containerField;
            }
            set {
                this.containerField = value;
                this.RaisePropertyChanged("Container");
            }
        }
        
        /// <remarks/>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <remarks/>
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
