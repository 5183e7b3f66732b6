namespace NormeRex.Data.Xml {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/ReportSchema")]
    public class XYData : object, System.ComponentModel.INotifyPropertyChanged {
        
        private XYDataChunk[] chunkField;
        
        private bool flaggedField;
        
        private bool flaggedFieldSpecified;
        
        private int repMatrixColumnsField;
        
        private bool repMatrixColumnsFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Chunk")]
        public XYDataChunk[] Chunk {
            get {
                return this.chunkField;
            }
            set {
                this.chunkField = value;
                this.RaisePropertyChanged("Chunk");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Flagged {
            get {
                return this.flaggedField;
            }
            set {
                this.flaggedField = value;
                this.RaisePropertyChanged("Flagged");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FlaggedSpecified {
            get {
                return this.flaggedFieldSpecified;
            }
            set {
                this.flaggedFieldSpecified = value;
                this.RaisePropertyChanged("FlaggedSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int RepMatrixColumns {
            get {
                return this.repMatrixColumnsField;
            }
            set {
                this.repMatrixColumnsField = value;
                this.RaisePropertyChanged("RepMatrixColumns");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RepMatrixColumnsSpecified {
            get {
                return this.repMatrixColumnsFieldSpecified;
            }
            set {
                this.repMatrixColumnsFieldSpecified = value;
                this.RaisePropertyChanged("RepMatrixColumnsSpecified");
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
