namespace NormeRex.Data.Xml
{
    using System.Xml.Serialization;
    

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class TextReport : ReportTextItemBase {

        private string textField;

        private bool isBoldField;

        private bool isBoldFieldSpecified;

        public TextReport() {
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Text {
            get {
                return this.textField;
            }
            set {
                this.textField = value;
                this.RaisePropertyChanged("Text");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IsBold {
            get {
                return this.isBoldField;
            }
            set {
                this.isBoldField = value;
                this.RaisePropertyChanged("IsBold");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsBoldSpecified {
            get {
                return this.isBoldFieldSpecified;
            }
            set {
                this.isBoldFieldSpecified = value;
                this.RaisePropertyChanged("IsBoldSpecified");
            }
        }
    }
}
