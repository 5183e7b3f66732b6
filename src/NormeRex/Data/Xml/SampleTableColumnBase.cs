namespace NormeRex.Data.Xml
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.labsuite.example/matrixtransformanalysis")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ContainerReferenceColumnBase))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TransformContentColumn))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PositionColumn))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(QualificationColumn))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SampleColumn))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MatrixColumn))]
    public abstract class SampleTableColumnBase : object, System.ComponentModel.INotifyPropertyChanged {

        private string nameField;

        [System.Xml.Serialization.XmlIgnore]
        public bool HasContent { get; set; } = true;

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

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public override int GetHashCode() {
            return ((this.Name != null) ? this.Name.GetHashCode() : 0) * 2;
        }
    }
}
