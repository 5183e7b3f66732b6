namespace NormeRex.Data.Xml
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.labsuite.example/matrixtransformanalysis")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SampleTableBase))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SampleTableCustomColumnsReport))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MatrixTableReport))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SampleTableReport))]
    public abstract class ThumbPlotItemBase : ReportItemBase {

        private ThumbAutoScaleType thumbAutoScaleMaxZField;

        private bool thumbAutoScaleMaxZFieldSpecified;

        private double thumbScaleMaxZField;

        private bool thumbScaleMaxZFieldSpecified;

        private ThumbAutoScaleType thumbAutoScaleMinZField;

        private bool thumbAutoScaleMinZFieldSpecified;

        private double thumbScaleMinZField;

        private bool thumbScaleMinZFieldSpecified;

        private ThumbAutoScaleType thumbAutoScaleMaxYField;

        private bool thumbAutoScaleMaxYFieldSpecified;

        private double thumbScaleMaxYField;

        private bool thumbScaleMaxYFieldSpecified;

        private ThumbAutoScaleType thumbAutoScaleMinYField;

        private bool thumbAutoScaleMinYFieldSpecified;

        private double thumbScaleMinYField;

        private bool thumbScaleMinYFieldSpecified;

        private ThumbAutoScaleType thumbAutoScaleMaxXField;

        private bool thumbAutoScaleMaxXFieldSpecified;

        private double thumbScaleMaxXField;

        private bool thumbScaleMaxXFieldSpecified;

        private ThumbAutoScaleType thumbAutoScaleMinXField;

        private bool thumbAutoScaleMinXFieldSpecified;

        private double thumbScaleMinXField;

        private bool thumbScaleMinXFieldSpecified;

        private double thumbPlotHeightField;

        private bool thumbPlotHeightFieldSpecified;

        private double thumbPlotWidthField;

        private bool thumbPlotWidthFieldSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ThumbAutoScaleType ThumbAutoScaleMaxZ {
            get {
                return this.thumbAutoScaleMaxZField;
            }
            set {
                this.thumbAutoScaleMaxZField = value;
                this.RaisePropertyChanged("ThumbAutoScaleMaxZ");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ThumbAutoScaleMaxZSpecified {
            get {
                return this.thumbAutoScaleMaxZFieldSpecified;
            }
            set {
                this.thumbAutoScaleMaxZFieldSpecified = value;
                this.RaisePropertyChanged("ThumbAutoScaleMaxZSpecified");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double ThumbScaleMaxZ {
            get {
                return this.thumbScaleMaxZField;
            }
            set {
                this.thumbScaleMaxZField = value;
                this.RaisePropertyChanged("ThumbScaleMaxZ");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ThumbScaleMaxZSpecified {
            get {
                return this.thumbScaleMaxZFieldSpecified;
            }
            set {
                this.thumbScaleMaxZFieldSpecified = value;
                this.RaisePropertyChanged("ThumbScaleMaxZSpecified");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ThumbAutoScaleType ThumbAutoScaleMinZ {
            get {
                return this.thumbAutoScaleMinZField;
            }
            set {
                this.thumbAutoScaleMinZField = value;
                this.RaisePropertyChanged("ThumbAutoScaleMinZ");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ThumbAutoScaleMinZSpecified {
            get {
                return this.thumbAutoScaleMinZFieldSpecified;
            }
            set {
                this.thumbAutoScaleMinZFieldSpecified = value;
                this.RaisePropertyChanged("ThumbAutoScaleMinZSpecified");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double ThumbScaleMinZ {
            get {
                return this.thumbScaleMinZField;
            }
            set {
                this.thumbScaleMinZField = value;
                this.RaisePropertyChanged("ThumbScaleMinZ");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ThumbScaleMinZSpecified {
            get {
                return this.thumbScaleMinZFieldSpecified;
            }
            set {
                this.thumbScaleMinZFieldSpecified = value;
                this.RaisePropertyChanged("ThumbScaleMinZSpecified");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ThumbAutoScaleType ThumbAutoScaleMaxY {
            get {
                return this.thumbAutoScaleMaxYField;
            }
            set {
                this.thumbAutoScaleMaxYField = value;
                this.RaisePropertyChanged("ThumbAutoScaleMaxY");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ThumbAutoScaleMaxYSpecified {
            get {
                return this.thumbAutoScaleMaxYFieldSpecified;
            }
            set {
                this.thumbAutoScaleMaxYFieldSpecified = value;
                this.RaisePropertyChanged("ThumbAutoScaleMaxYSpecified");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double ThumbScaleMaxY {
            get {
                return this.thumbScaleMaxYField;
            }
            set {
                this.thumbScaleMaxYField = value;
                this.RaisePropertyChanged("ThumbScaleMaxY");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ThumbScaleMaxYSpecified {
            get {
                return this.thumbScaleMaxYFieldSpecified;
            }
            set {
                this.thumbScaleMaxYFieldSpecified = value;
                this.RaisePropertyChanged("ThumbScaleMaxYSpecified");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ThumbAutoScaleType ThumbAutoScaleMinY {
            get {
                return this.thumbAutoScaleMinYField;
            }
            set {
                this.thumbAutoScaleMinYField = value;
                this.RaisePropertyChanged("ThumbAutoScaleMinY");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ThumbAutoScaleMinYSpecified {
            get {
                return this.thumbAutoScaleMinYFieldSpecified;
            }
            set {
                this.thumbAutoScaleMinYFieldSpecified = value;
                this.RaisePropertyChanged("ThumbAutoScaleMinYSpecified");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double ThumbScaleMinY {
            get {
                return this.thumbScaleMinYField;
            }
            set {
                this.thumbScaleMinYField = value;
                this.RaisePropertyChanged("ThumbScaleMinY");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ThumbScaleMinYSpecified {
            get {
                return this.thumbScaleMinYFieldSpecified;
            }
            set {
                this.thumbScaleMinYFieldSpecified = value;
                this.RaisePropertyChanged("ThumbScaleMinYSpecified");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ThumbAutoScaleType ThumbAutoScaleMaxX {
            get {
                return this.thumbAutoScaleMaxXField;
            }
            set {
                this.thumbAutoScaleMaxXField = value;
                this.RaisePropertyChanged("ThumbAutoScaleMaxX");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ThumbAutoScaleMaxXSpecified {
            get {
                return this.thumbAutoScaleMaxXFieldSpecified;
            }
            set {
                this.thumbAutoScaleMaxXFieldSpecified = value;
                this.RaisePropertyChanged("ThumbAutoScaleMaxXSpecified");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double ThumbScaleMaxX {
            get {
                return this.thumbScaleMaxXField;
            }
            set {
                this.thumbScaleMaxXField = value;
                this.RaisePropertyChanged("ThumbScaleMaxX");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ThumbScaleMaxXSpecified {
            get {
                return this.thumbScaleMaxXFieldSpecified;
            }
            set {
                this.thumbScaleMaxXFieldSpecified = value;
                this.RaisePropertyChanged("ThumbScaleMaxXSpecified");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ThumbAutoScaleType ThumbAutoScaleMinX {
            get {
                return this.thumbAutoScaleMinXField;
            }
            set {
                this.thumbAutoScaleMinXField = value;
                this.RaisePropertyChanged("ThumbAutoScaleMinX");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ThumbAutoScaleMinXSpecified {
            get {
                return this.thumbAutoScaleMinXFieldSpecified;
            }
            set {
                this.thumbAutoScaleMinXFieldSpecified = value;
                this.RaisePropertyChanged("ThumbAutoScaleMinXSpecified");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double ThumbScaleMinX {
            get {
                return this.thumbScaleMinXField;
            }
            set {
                this.thumbScaleMinXField = value;
                this.RaisePropertyChanged("ThumbScaleMinX");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ThumbScaleMinXSpecified {
            get {
                return this.thumbScaleMinXFieldSpecified;
            }
            set {
                this.thumbScaleMinXFieldSpecified = value;
                this.RaisePropertyChanged("ThumbScaleMinXSpecified");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double ThumbPlotHeight {
            get {
                return this.thumbPlotHeightField;
            }
            set {
                this.thumbPlotHeightField = value;
                this.RaisePropertyChanged("ThumbPlotHeight");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ThumbPlotHeightSpecified {
            get {
                return this.thumbPlotHeightFieldSpecified;
            }
            set {
                this.thumbPlotHeightFieldSpecified = value;
                this.RaisePropertyChanged("ThumbPlotHeightSpecified");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double ThumbPlotWidth {
            get {
                return this.thumbPlotWidthField;
            }
            set {
                this.thumbPlotWidthField = value;
                this.RaisePropertyChanged("ThumbPlotWidth");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ThumbPlotWidthSpecified {
            get {
                return this.thumbPlotWidthFieldSpecified;
            }
            set {
                this.thumbPlotWidthFieldSpecified = value;
                this.RaisePropertyChanged("ThumbPlotWidthSpecified");
            }
        }
    }
}
