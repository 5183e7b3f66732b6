namespace NormeRex.Data.Xml
{
    using System.ComponentModel;
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class MatrixViewReport : ReportImageBase, IHasMatrixId {

        private string matrixIdField;

        private MatrixViewReportColouring colouringField;

        private bool heatmapScaleAutomaticField;

        private double heatmapMinField;

        private bool heatmapMinFieldSpecified;

        private double heatmapMaxField;

        private bool heatmapMaxFieldSpecified;

        private bool heatmapShowScaleField;

        private MatrixViewHeatMapScaleFunction heatmapScaleFunctionField;

        public MatrixViewReport() {
            this.heatmapScaleAutomaticField = true;
            this.heatmapShowScaleField = true;
            this.heatmapScaleFunctionField = MatrixViewHeatMapScaleFunction.Linear;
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
        public MatrixViewReportColouring Colouring {
            get {
                return this.colouringField;
            }
            set {
                this.colouringField = value;
                this.RaisePropertyChanged("Colouring");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(true)]
        public bool HeatmapScaleAutomatic {
            get {
                return this.heatmapScaleAutomaticField;
            }
            set {
                this.heatmapScaleAutomaticField = value;
                this.RaisePropertyChanged("HeatmapScaleAutomatic");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double HeatmapMin {
            get {
                return this.heatmapMinField;
            }
            set {
                this.heatmapMinField = value;
                this.RaisePropertyChanged("HeatmapMin");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HeatmapMinSpecified {
            get {
                return this.heatmapMinFieldSpecified;
            }
            set {
                this.heatmapMinFieldSpecified = value;
                this.RaisePropertyChanged("HeatmapMinSpecified");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double HeatmapMax {
            get {
                return this.heatmapMaxField;
            }
            set {
                this.heatmapMaxField = value;
                this.RaisePropertyChanged("HeatmapMax");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HeatmapMaxSpecified {
            get {
                return this.heatmapMaxFieldSpecified;
            }
            set {
                this.heatmapMaxFieldSpecified = value;
                this.RaisePropertyChanged("HeatmapMaxSpecified");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(true)]
        public bool HeatmapShowScale {
            get {
                return this.heatmapShowScaleField;
            }
            set {
                this.heatmapShowScaleField = value;
                this.RaisePropertyChanged("HeatmapShowScale");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(MatrixViewHeatMapScaleFunction.Linear)]
        public MatrixViewHeatMapScaleFunction HeatmapScaleFunction {
            get {
                return this.heatmapScaleFunctionField;
            }
            set {
                this.heatmapScaleFunctionField = value;
                this.RaisePropertyChanged("HeatmapScaleFunction");
            }
        }
    }
}
