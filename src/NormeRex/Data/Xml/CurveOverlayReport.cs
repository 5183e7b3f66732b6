namespace NormeRex.Data.Xml
{
    using System.ComponentModel;
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class CurveOverlayReport : ChartItemBase, IChartAxisTypeSettings {

        private CurveOverlayReportCurve[] curvesField;

        private CurveEvaluation[] evaluationsField;

        private ChartAxisType xAxisTypeField;

        private bool xAxisTypeFieldSpecified;

        private ChartAxisType yAxisTypeField;

        private bool yAxisTypeFieldSpecified;

        private string xAxisTitleField;

        private string yAxisTitleField;

        private string xAxisLogBaseField;

        private string yAxisLogBaseField;

        private int xAxisPrecisionField;

        private bool xAxisPrecisionFieldSpecified;

        private int yAxisPrecisionField;

        private bool yAxisPrecisionFieldSpecified;

        public CurveOverlayReport() {
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("Curve", IsNullable=false)]
        public CurveOverlayReportCurve[] Curves {
            get {
                return this.curvesField;
            }
            set {
                this.curvesField = value;
                this.RaisePropertyChanged("Curves");
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("Evaluation", IsNullable=false)]
        public CurveEvaluation[] Evaluations {
            get {
                return this.evaluationsField;
            }
            set {
                this.evaluationsField = value;
                this.RaisePropertyChanged("Evaluations");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ChartAxisType XAxisType {
            get {
                return this.xAxisTypeField;
            }
            set {
                this.xAxisTypeField = value;
                this.RaisePropertyChanged("XAxisType");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool XAxisTypeSpecified {
            get {
                return this.xAxisTypeFieldSpecified;
            }
            set {
                this.xAxisTypeFieldSpecified = value;
                this.RaisePropertyChanged("XAxisTypeSpecified");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ChartAxisType YAxisType {
            get {
                return this.yAxisTypeField;
            }
            set {
                this.yAxisTypeField = value;
                this.RaisePropertyChanged("YAxisType");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YAxisTypeSpecified {
            get {
                return this.yAxisTypeFieldSpecified;
            }
            set {
                this.yAxisTypeFieldSpecified = value;
                this.RaisePropertyChanged("YAxisTypeSpecified");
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
        public string XAxisLogBase {
            get {
                return this.xAxisLogBaseField;
            }
            set {
                this.xAxisLogBaseField = value;
                this.RaisePropertyChanged("XAxisLogBase");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string YAxisLogBase {
            get {
                return this.yAxisLogBaseField;
            }
            set {
                this.yAxisLogBaseField = value;
                this.RaisePropertyChanged("YAxisLogBase");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int XAxisPrecision {
            get {
                return this.xAxisPrecisionField;
            }
            set {
                this.xAxisPrecisionField = value;
                this.RaisePropertyChanged("XAxisPrecision");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool XAxisPrecisionSpecified {
            get {
                return this.xAxisPrecisionFieldSpecified;
            }
            set {
                this.xAxisPrecisionFieldSpecified = value;
                this.RaisePropertyChanged("XAxisPrecisionSpecified");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int YAxisPrecision {
            get {
                return this.yAxisPrecisionField;
            }
            set {
                this.yAxisPrecisionField = value;
                this.RaisePropertyChanged("YAxisPrecision");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YAxisPrecisionSpecified {
            get {
                return this.yAxisPrecisionFieldSpecified;
            }
            set {
                this.yAxisPrecisionFieldSpecified = value;
                this.RaisePropertyChanged("YAxisPrecisionSpecified");
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class CurveOverlayReportCurve : object, System.ComponentModel.INotifyPropertyChanged {
        
        private CurveEvaluation[] evaluationsField;
        
        private int transformNumField;
        
        private bool transformNumFieldSpecified;
        
        private string filePathField;
        
        private string nameField;
        
        private int containerField;

        public CurveOverlayReportCurve() {
            this.containerField = -1;
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("Evaluation", IsNullable=false)]
        public CurveEvaluation[] Evaluations {
            get {
                return this.evaluationsField;
            }
            set {
                this.evaluationsField = value;
                this.RaisePropertyChanged("Evaluations");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int TransformNum {
            get {
                return this.transformNumField;
            }
            set {
                this.transformNumField = value;
                this.RaisePropertyChanged("TransformNum");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TransformNumSpecified {
            get {
                return this.transformNumFieldSpecified;
            }
            set {
                this.transformNumFieldSpecified = value;
                this.RaisePropertyChanged("TransformNumSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FilePath {
            get {
                return this.filePathField;
            }
            set {
                this.filePathField = value;
                this.RaisePropertyChanged("FilePath");
            }
        }
        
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
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(-1)]
        public int Container {
            get {
                return this.containerField;
            }
            set {
                this.containerField = value;
                this.RaisePropertyChanged("Container");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
