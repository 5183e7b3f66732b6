namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ImportParseSettings {
        
        private string ignoredTextField;
        
        private string delimitersField;
        
        private bool someDelimitersAsOneField;
        
        private string decimalSeparatorSymbolField;
        
        private int skipRowsField;
        
        public ImportParseSettings() {
            this.someDelimitersAsOneField = true;
            this.skipRowsField = 0;
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string IgnoredText {
            get {
                return this.ignoredTextField;
            }
            set {
                this.ignoredTextField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Delimiters {
            get {
                return this.delimitersField;
            }
            set {
                this.delimitersField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool SomeDelimitersAsOne {
            get {
                return this.someDelimitersAsOneField;
            }
            set {
                this.someDelimitersAsOneField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DecimalSeparatorSymbol {
            get {
                return this.decimalSeparatorSymbolField;
            }
            set {
                this.decimalSeparatorSymbolField = value;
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
