namespace NormeRex.Data.Xml
{
    using System.Xml.Serialization;

    /// <summary>
    /// One macro of an MTA configuration (/MatrixTransformAnalysis/Macros/Macro, attributes Name and Value), as the
    /// Quick Protocol Editor reads, edits and audits it.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public partial class MatrixTransformAnalysisMacro : object, System.ComponentModel.INotifyPropertyChanged {

        private string nameField;

        private string valueField;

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
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
                this.RaisePropertyChanged("Value");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        
        /// <summary>
        /// Whether the value is an expression evaluated when the macro is expanded (otherwise plain text).
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Evaluate { get; set; }
    }
}
