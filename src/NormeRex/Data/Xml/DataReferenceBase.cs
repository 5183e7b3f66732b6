namespace NormeRex.Data.Xml {
    
    /// <summary>
    /// A cells reference tied to a numbered column, row or position of the plate: the wizard exports it with the
    /// zero-based index it stands for, and the Cells import reads each matrix's references by that index.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public abstract class DataReferenceBase {
        
        private int indexField;
        
        private bool indexFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Index {
            get {
                return this.indexField;
            }
            set {
                this.indexField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IndexSpecified {
            get {
                return this.indexFieldSpecified;
            }
            set {
                this.indexFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public abstract string Reference { get; set; }
    }
}
