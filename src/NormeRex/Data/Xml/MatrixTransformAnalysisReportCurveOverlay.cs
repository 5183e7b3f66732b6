namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class MatrixTransformAnalysisReportCurveOverlay : ChartItemBase {
        
        private MatrixTransformAnalysisReportCurveOverlayCurve[] curvesField;
        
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
        
        public MatrixTransformAnalysisReportCurveOverlay() {
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Curve", IsNullable=false)]
        public MatrixTransformAnalysisReportCurveOverlayCurve[] Curves {
            get {
                return this.curvesField;
            }
            set {
                this.curvesField = value;
                this.RaisePropertyChanged("Curves");
            }
        }
        
        /// <remarks/>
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
        
        /// <remarks/>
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
        
        /// <remarks/>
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
        
        /// <remarks/>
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
        
        /// <remarks/>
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
        
        /// <remarks/>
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
        
        /// <remarks/>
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
        
        /// <remarks/>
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
        
        /// <remarks/>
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
        
        /// <remarks/>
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
        
        /// <remarks/>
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
        
        /// <remarks/>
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
        
        /// <remarks/>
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
}
