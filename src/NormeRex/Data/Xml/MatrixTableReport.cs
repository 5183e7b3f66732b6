namespace NormeRex.Data.Xml
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.labsuite.example/matrixtransformanalysis")]
    public class MatrixTableReport : ThumbPlotItemBase {

        private FieldDataRelativePosition fieldDataField;

        private bool fieldDataFieldSpecified;

        private MatrixTableReportArrangement arrangementField;

        private bool arrangementFieldSpecified;

        private bool includeThumbPlotsField;

        public MatrixTableReport() {
            this.includeThumbPlotsField = true;
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public FieldDataRelativePosition FieldData {
            get {
                return this.fieldDataField;
            }
            set {
                this.fieldDataField = value;
                this.RaisePropertyChanged("FieldData");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FieldDataSpecified {
            get {
                return this.fieldDataFieldSpecified;
            }
            set {
                this.fieldDataFieldSpecified = value;
                this.RaisePropertyChanged("FieldDataSpecified");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public MatrixTableReportArrangement Arrangement {
            get {
                return this.arrangementField;
            }
            set {
                this.arrangementField = value;
                this.RaisePropertyChanged("Arrangement");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ArrangementSpecified {
            get {
                return this.arrangementFieldSpecified;
            }
            set {
                this.arrangementFieldSpecified = value;
                this.RaisePropertyChanged("ArrangementSpecified");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool IncludeThumbPlots {
            get {
                return this.includeThumbPlotsField;
            }
            set {
                this.includeThumbPlotsField = value;
                this.RaisePropertyChanged("IncludeThumbPlots");
            }
        }
    }
}
