namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ImportListParseSettings {
        
        private int[] columnsField;
        
        private string splitByField;
        
        private string joinByField;
        
        private int skipRowsField;
        
        public ImportListParseSettings() {
            this.skipRowsField = 0;
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Columns")]
        public int[] Columns {
            get {
                return this.columnsField;
            }
            set {
                this.columnsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SplitBy {
            get {
                return this.splitByField;
            }
            set {
                this.splitByField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string JoinBy {
            get {
                return this.joinByField;
            }
            set {
                this.joinByField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int SkipRows {
            get {
                return this.skipRowsField;
            }
            set {
                this.skipRowsField = value;
            }
        }
    }
}
