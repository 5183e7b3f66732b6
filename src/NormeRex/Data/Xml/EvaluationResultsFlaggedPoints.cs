namespace NormeRex.Data.Xml {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class EvaluationResultsFlaggedPoints : object, System.ComponentModel.INotifyPropertyChanged {
        
        private int containerField;
        
        private bool containerFieldSpecified;
        
        private int matrixField;
        
        private bool matrixFieldSpecified;
        
        private int posIdField;
        
        private string pointsField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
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
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ContainerSpecified {
            get {
                return this.containerFieldSpecified;
            }
            set {
                this.containerFieldSpecified = value;
                this.RaisePropertyChanged("ContainerSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Matrix {
            get {
                return this.matrixField;
            }
            set {
                this.matrixField = value;
                this.RaisePropertyChanged("Matrix");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MatrixSpecified {
            get {
                return this.matrixFieldSpecified;
            }
            set {
                this.matrixFieldSpecified = value;
                this.RaisePropertyChanged("MatrixSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int PosId {
            get {
                return this.posIdField;
            }
            set {
                this.posIdField = value;
                this.RaisePropertyChanged("PosId");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Points {
            get {
                return this.pointsField;
            }
            set {
                this.pointsField = value;
                this.RaisePropertyChanged("Points");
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
