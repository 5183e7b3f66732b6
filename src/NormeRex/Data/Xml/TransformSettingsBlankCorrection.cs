namespace NormeRex.Data.Xml
{
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public partial class TransformSettingsBlankCorrection : object, System.ComponentModel.INotifyPropertyChanged, NormeRex.Data.MatrixTransform.IBlankCorrectionTransformSettings {
        
        private MatrixTransformAnalysisTransformsTransformSettingsBlankCorrectionPosition[] mappingField;
        
        private byte blankTypeField;
        
        private bool blankTypeFieldSpecified;
        
        private string blankGroupField;

        private System.ComponentModel.PropertyChangedEventHandler PropertyChangedEvent;

        public TransformSettingsBlankCorrection() {
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItem("Position", IsNullable=false)]
        public MatrixTransformAnalysisTransformsTransformSettingsBlankCorrectionPosition[] Mapping {
            get {
                return this.mappingField;
            }
            set {
                this.mappingField = value;
                this.RaisePropertyChanged("Mapping");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte BlankType {
            get {
                return this.blankTypeField;
            }
            set {
                this.blankTypeField = value;
                this.RaisePropertyChanged("BlankType");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BlankTypeSpecified {
            get {
                return this.blankTypeFieldSpecified;
            }
            set {
                this.blankTypeFieldSpecified = value;
                this.RaisePropertyChanged("BlankTypeSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string BlankGroup {
            get {
                return this.blankGroupField;
            }
            set {
                this.blankGroupField = value;
                this.RaisePropertyChanged("BlankGroup");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            add {
                System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChangedEvent;
                System.ComponentModel.PropertyChangedEventHandler handler2;
                do {
                    handler2 = handler;
                    System.ComponentModel.PropertyChangedEventHandler handler3 = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.PropertyChangedEvent, handler3, handler2);
                }
                while ((ReferenceEquals(handler, handler2) == false));
            }
            remove {
                System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChangedEvent;
                System.ComponentModel.PropertyChangedEventHandler handler2;
                do {
                    handler2 = handler;
                    System.ComponentModel.PropertyChangedEventHandler handler3 = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.PropertyChangedEvent, handler3, handler2);
                }
                while ((ReferenceEquals(handler, handler2) == false));
            }
        }

        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChangedEvent;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
