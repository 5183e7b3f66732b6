namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;
    

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class NotesReport : ReportTextItemBase {

        private bool excludeIfEmptyField;
        
        private bool excludeIfEmptyFieldSpecified;
        
        public NotesReport() {
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ExcludeIfEmpty {
            get {
                return this.excludeIfEmptyField;
            }
            set {
                this.excludeIfEmptyField = value;
                this.RaisePropertyChanged("ExcludeIfEmpty");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ExcludeIfEmptySpecified {
            get {
                return this.excludeIfEmptyFieldSpecified;
            }
            set {
                this.excludeIfEmptyFieldSpecified = value;
                this.RaisePropertyChanged("ExcludeIfEmptySpecified");
            }
        }
    }
}
