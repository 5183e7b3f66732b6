using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.normerex.com/matrixtransformanalysis", AnonymousType = true)]
    public partial class TransformSettingsDilutionFactors : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string typesField;
        
        private string factorsField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Types {
            get {
                return this.typesField;
            }
            set {
                this.typesField = value;
                this.RaisePropertyChanged("Types");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Factors {
            get {
                return this.factorsField;
            }
            set {
                this.factorsField = value;
                this.RaisePropertyChanged("Factors");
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
