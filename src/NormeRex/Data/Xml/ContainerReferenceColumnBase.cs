namespace NormeRex.Data.Xml
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.labsuite.example/matrixtransformanalysis")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MatrixColumn))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TransformContentColumn))]
    public abstract class ContainerReferenceColumnBase : SampleTableColumnBase {

        private int containerField;

        private bool containerFieldSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Container {
            get {
                return this.containerField;
            }
            set {
                this.containerField = value;
                this.RaisePropertyChanged("Container");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ContainerSpecified {
            get {
                return this.containerFieldSpecified;
            }
            set {
                this.containerFieldSpecified = value;
                this.RaisePropertyChanged("ContainerSpecified");
            }
        }

        public override int GetHashCode() {
            return (((base.GetHashCode() * 17) 
                        ^ this.Container) * 17) 
                        ^ this.ContainerSpecified.GetHashCode();
        }
    }
}
