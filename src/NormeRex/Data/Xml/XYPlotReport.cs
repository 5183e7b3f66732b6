namespace NormeRex.Data.Xml
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.labsuite.example/matrixtransformanalysis")]
    public class XYPlotReport : ChartItemBase {

        private string xAxisTitleField;

        private string yAxisTitleField;

        private string matrixIdField;

        private string positionsField;

        private int containerField;

        private bool containerFieldSpecified;

        private XYPlotReportXAxisData xAxisDataField;

        private bool xAxisDataFieldSpecified;

        private XAxisTimeViewType xAxisTimeViewTypeField;

        private bool xAxisTimeViewTypeFieldSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string XAxisTitle {
            get {
                return this.xAxisTitleField;
            }
            set {
                this.xAxisTitleField = value;
                this.RaisePropertyChanged("XAxisTitle");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string YAxisTitle {
            get {
                return this.yAxisTitleField;
            }
            set {
                this.yAxisTitleField = value;
                this.RaisePropertyChanged("YAxisTitle");
            }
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
        public string Positions {
            get {
                return this.positionsField;
            }
            set {
                this.positionsField = value;
                this.RaisePropertyChanged("Positions");
            }
        }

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

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public XYPlotReportXAxisData XAxisData {
            get {
                return this.xAxisDataField;
            }
            set {
                this.xAxisDataField = value;
                this.RaisePropertyChanged("XAxisData");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool XAxisDataSpecified {
            get {
                return this.xAxisDataFieldSpecified;
            }
            set {
                this.xAxisDataFieldSpecified = value;
                this.RaisePropertyChanged("XAxisDataSpecified");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public XAxisTimeViewType XAxisTimeViewType {
            get {
                return this.xAxisTimeViewTypeField;
            }
            set {
                this.xAxisTimeViewTypeField = value;
                this.RaisePropertyChanged("XAxisTimeViewType");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool XAxisTimeViewTypeSpecified {
            get {
                return this.xAxisTimeViewTypeFieldSpecified;
            }
            set {
                this.xAxisTimeViewTypeFieldSpecified = value;
                this.RaisePropertyChanged("XAxisTimeViewTypeSpecified");
            }
        }
    }
}
