namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class HistogramReport : ChartItemBase, IHasMatrixId {

        private string matrixIdField;

        private string typesField;

        private ErrorBarsType errorBarsField;

        private bool errorBarsFieldSpecified;

        public HistogramReport() {
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string MatrixId {
            get {
                return this.matrixIdField;
            }
            set {
                this.matrixIdField = value;
                this.RaisePropertyChanged("MatrixId");
            }
        }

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
        public ErrorBarsType ErrorBars {
            get {
                return this.errorBarsField;
            }
            set {
                this.errorBarsField = value;
                this.RaisePropertyChanged("ErrorBars");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ErrorBarsSpecified {
            get {
                return this.errorBarsFieldSpecified;
            }
            set {
                this.errorBarsFieldSpecified = value;
                this.RaisePropertyChanged("ErrorBarsSpecified");
            }
        }
    }
}
