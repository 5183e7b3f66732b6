namespace NormeRex.Data.Xml
{
    using System.ComponentModel;
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class ScatterPlotXYReport : ChartItemBase {

        private string xMatrixIdField;

        private string yMatrixIdField;

        private string typesField;

        private string xAxisTitleField;

        private string yAxisTitleField;

        private ScatterPlotXYPointType pointTypeField;

        private bool pointTypeFieldSpecified;

        private bool trendlineField;

        private bool trendlineFieldSpecified;

        private FitMethod trendlineFitMethodField;

        private bool trendlineFitMethodFieldSpecified;

        private bool trendlineDetailsField;

        public ScatterPlotXYReport() {
            this.trendlineDetailsField = true;
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string XMatrixId {
            get {
                return this.xMatrixIdField;
            }
            set {
                this.xMatrixIdField = value;
                this.RaisePropertyChanged("XMatrixId");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string YMatrixId {
            get {
                return this.yMatrixIdField;
            }
            set {
                this.yMatrixIdField = value;
                this.RaisePropertyChanged("YMatrixId");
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
        public ScatterPlotXYPointType PointType {
            get {
                return this.pointTypeField;
            }
            set {
                this.pointTypeField = value;
                this.RaisePropertyChanged("PointType");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PointTypeSpecified {
            get {
                return this.pointTypeFieldSpecified;
            }
            set {
                this.pointTypeFieldSpecified = value;
                this.RaisePropertyChanged("PointTypeSpecified");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Trendline {
            get {
                return this.trendlineField;
            }
            set {
                this.trendlineField = value;
                this.RaisePropertyChanged("Trendline");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TrendlineSpecified {
            get {
                return this.trendlineFieldSpecified;
            }
            set {
                this.trendlineFieldSpecified = value;
                this.RaisePropertyChanged("TrendlineSpecified");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public FitMethod TrendlineFitMethod {
            get {
                return this.trendlineFitMethodField;
            }
            set {
                this.trendlineFitMethodField = value;
                this.RaisePropertyChanged("TrendlineFitMethod");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TrendlineFitMethodSpecified {
            get {
                return this.trendlineFitMethodFieldSpecified;
            }
            set {
                this.trendlineFitMethodFieldSpecified = value;
                this.RaisePropertyChanged("TrendlineFitMethodSpecified");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(true)]
        public bool TrendlineDetails {
            get {
                return this.trendlineDetailsField;
            }
            set {
                this.trendlineDetailsField = value;
                this.RaisePropertyChanged("TrendlineDetails");
            }
        }
    }
}
