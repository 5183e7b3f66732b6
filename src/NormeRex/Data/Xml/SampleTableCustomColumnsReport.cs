namespace NormeRex.Data.Xml
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.labsuite.example/matrixtransformanalysis")]
    public class SampleTableCustomColumnsReport : SampleTableBase {

        private SampleTableColumnBase[] itemsField;

        [System.Xml.Serialization.XmlElementAttribute("Sample", typeof(SampleColumn))]
        [System.Xml.Serialization.XmlElementAttribute("Position", typeof(PositionColumn))]
        [System.Xml.Serialization.XmlElementAttribute("Qualification", typeof(QualificationColumn))]
        [System.Xml.Serialization.XmlElementAttribute("Matrix", typeof(MatrixColumn))]
        [System.Xml.Serialization.XmlElementAttribute("TransformContent", typeof(TransformContentColumn))]
        public SampleTableColumnBase[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
                this.RaisePropertyChanged("Items");
            }
        }
    }
}
