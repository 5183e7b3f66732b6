namespace NormeRex.Data.Xml {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/ReportSchema")]
    public class GroupTable : TableBase {
        
        private TableHeader headerField;
        
        private TableRow[] rowField;
        
        private TableRepSettingsRep[] repSettingsField;
        
        public GroupTable() {
        }
        
        /// <remarks/>
        public TableHeader Header {
            get {
                return this.headerField;
            }
            set {
                this.headerField = value;
                this.RaisePropertyChanged("Header");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Row")]
        public TableRow[] Row {
            get {
                return this.rowField;
            }
            set {
                this.rowField = value;
                this.RaisePropertyChanged("Row");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Rep", IsNullable=false)]
        public TableRepSettingsRep[] RepSettings {
            get {
                return this.repSettingsField;
            }
            set {
                this.repSettingsField = value;
                this.RaisePropertyChanged("RepSettings");
            }
        }
    }
}
