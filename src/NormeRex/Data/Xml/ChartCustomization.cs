namespace NormeRex.Data.Xml {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/ChartCustomizations")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.normerex.com/ChartCustomizations", IsNullable=false)]
    public class ChartCustomization : object, System.ComponentModel.INotifyPropertyChanged {
        
        private CurveFitAxisCrosses verticalAxisCrossesField;
        
        private bool verticalAxisCrossesFieldSpecified;
        
        private string verticalAxisCrossesValueField;
        
        private CurveFitAxisCrosses horizontalAxisCrossesField;
        
        private bool horizontalAxisCrossesFieldSpecified;
        
        private string horizontalAxisCrossesValueField;
        
        private string chartWidthField;
        
        private string chartHeightField;
        
        private bool showTitleField;
        
        private bool showTitleFieldSpecified;
        
        private bool showLegendsField;
        
        private bool showLegendsFieldSpecified;
        
        private bool showBorderField;
        
        private bool showBorderFieldSpecified;
        
        private string xAxisRangeMinField;
        
        private string xAxisRangeMaxField;
        
        private string xAxisMajorUnitsField;
        
        private string xAxisMinorUnitsField;
        
        private string xAxisNumberFormatField;
        
        private bool showXAxisTitleField;
        
        private bool showXAxisTitleFieldSpecified;
        
        private bool showXAxisScaleField;
        
        private bool showXAxisScaleFieldSpecified;
        
        private string yAxisRangeMinField;
        
        private string yAxisRangeMaxField;
        
        private string yAxisMajorUnitsField;
        
        private string yAxisMinorUnitsField;
        
        private string yAxisNumberFormatField;
        
        private bool showYAxisTitleField;
        
        private bool showYAxisTitleFieldSpecified;
        
        private bool showYAxisScaleField;
        
        private bool showYAxisScaleFieldSpecified;
        
        private bool showHorizontalGridLinesMajorField;
        
        private bool showHorizontalGridLinesMajorFieldSpecified;
        
        private bool showHorizontalGridLinesMinorField;
        
        private bool showHorizontalGridLinesMinorFieldSpecified;
        
        private bool showVerticalGridLinesMajorField;
        
        private bool showVerticalGridLinesMajorFieldSpecified;
        
        private bool showVerticalGridLinesMinorField;
        
        private bool showVerticalGridLinesMinorFieldSpecified;
        
        public ChartCustomization() {
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public CurveFitAxisCrosses VerticalAxisCrosses {
            get {
                return this.verticalAxisCrossesField;
            }
            set {
                this.verticalAxisCrossesField = value;
                this.RaisePropertyChanged("VerticalAxisCrosses");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VerticalAxisCrossesSpecified {
            get {
                return this.verticalAxisCrossesFieldSpecified;
            }
            set {
                this.verticalAxisCrossesFieldSpecified = value;
                this.RaisePropertyChanged("VerticalAxisCrossesSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string VerticalAxisCrossesValue {
            get {
                return this.verticalAxisCrossesValueField;
            }
            set {
                this.verticalAxisCrossesValueField = value;
                this.RaisePropertyChanged("VerticalAxisCrossesValue");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public CurveFitAxisCrosses HorizontalAxisCrosses {
            get {
                return this.horizontalAxisCrossesField;
            }
            set {
                this.horizontalAxisCrossesField = value;
                this.RaisePropertyChanged("HorizontalAxisCrosses");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HorizontalAxisCrossesSpecified {
            get {
                return this.horizontalAxisCrossesFieldSpecified;
            }
            set {
                this.horizontalAxisCrossesFieldSpecified = value;
                this.RaisePropertyChanged("HorizontalAxisCrossesSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string HorizontalAxisCrossesValue {
            get {
                return this.horizontalAxisCrossesValueField;
            }
            set {
                this.horizontalAxisCrossesValueField = value;
                this.RaisePropertyChanged("HorizontalAxisCrossesValue");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ChartWidth {
            get {
                return this.chartWidthField;
            }
            set {
                this.chartWidthField = value;
                this.RaisePropertyChanged("ChartWidth");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ChartHeight {
            get {
                return this.chartHeightField;
            }
            set {
                this.chartHeightField = value;
                this.RaisePropertyChanged("ChartHeight");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ShowTitle {
            get {
                return this.showTitleField;
            }
            set {
                this.showTitleField = value;
                this.RaisePropertyChanged("ShowTitle");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShowTitleSpecified {
            get {
                return this.showTitleFieldSpecified;
            }
            set {
                this.showTitleFieldSpecified = value;
                this.RaisePropertyChanged("ShowTitleSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ShowLegends {
            get {
                return this.showLegendsField;
            }
            set {
                this.showLegendsField = value;
                this.RaisePropertyChanged("ShowLegends");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShowLegendsSpecified {
            get {
                return this.showLegendsFieldSpecified;
            }
            set {
                this.showLegendsFieldSpecified = value;
                this.RaisePropertyChanged("ShowLegendsSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ShowBorder {
            get {
                return this.showBorderField;
            }
            set {
                this.showBorderField = value;
                this.RaisePropertyChanged("ShowBorder");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShowBorderSpecified {
            get {
                return this.showBorderFieldSpecified;
            }
            set {
                this.showBorderFieldSpecified = value;
                this.RaisePropertyChanged("ShowBorderSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string XAxisRangeMin {
            get {
                return this.xAxisRangeMinField;
            }
            set {
                this.xAxisRangeMinField = value;
                this.RaisePropertyChanged("XAxisRangeMin");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string XAxisRangeMax {
            get {
                return this.xAxisRangeMaxField;
            }
            set {
                this.xAxisRangeMaxField = value;
                this.RaisePropertyChanged("XAxisRangeMax");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string XAxisMajorUnits {
            get {
                return this.xAxisMajorUnitsField;
            }
            set {
                this.xAxisMajorUnitsField = value;
                this.RaisePropertyChanged("XAxisMajorUnits");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string XAxisMinorUnits {
            get {
                return this.xAxisMinorUnitsField;
            }
            set {
                this.xAxisMinorUnitsField = value;
                this.RaisePropertyChanged("XAxisMinorUnits");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string XAxisNumberFormat {
            get {
                return this.xAxisNumberFormatField;
            }
            set {
                this.xAxisNumberFormatField = value;
                this.RaisePropertyChanged("XAxisNumberFormat");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ShowXAxisTitle {
            get {
                return this.showXAxisTitleField;
            }
            set {
                this.showXAxisTitleField = value;
                this.RaisePropertyChanged("ShowXAxisTitle");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShowXAxisTitleSpecified {
            get {
                return this.showXAxisTitleFieldSpecified;
            }
            set {
                this.showXAxisTitleFieldSpecified = value;
                this.RaisePropertyChanged("ShowXAxisTitleSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ShowXAxisScale {
            get {
                return this.showXAxisScaleField;
            }
            set {
                this.showXAxisScaleField = value;
                this.RaisePropertyChanged("ShowXAxisScale");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShowXAxisScaleSpecified {
            get {
                return this.showXAxisScaleFieldSpecified;
            }
            set {
                this.showXAxisScaleFieldSpecified = value;
                this.RaisePropertyChanged("ShowXAxisScaleSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string YAxisRangeMin {
            get {
                return this.yAxisRangeMinField;
            }
            set {
                this.yAxisRangeMinField = value;
                this.RaisePropertyChanged("YAxisRangeMin");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string YAxisRangeMax {
            get {
                return this.yAxisRangeMaxField;
            }
            set {
                this.yAxisRangeMaxField = value;
                this.RaisePropertyChanged("YAxisRangeMax");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string YAxisMajorUnits {
            get {
                return this.yAxisMajorUnitsField;
            }
            set {
                this.yAxisMajorUnitsField = value;
                this.RaisePropertyChanged("YAxisMajorUnits");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string YAxisMinorUnits {
            get {
                return this.yAxisMinorUnitsField;
            }
            set {
                this.yAxisMinorUnitsField = value;
                this.RaisePropertyChanged("YAxisMinorUnits");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string YAxisNumberFormat {
            get {
                return this.yAxisNumberFormatField;
            }
            set {
                this.yAxisNumberFormatField = value;
                this.RaisePropertyChanged("YAxisNumberFormat");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ShowYAxisTitle {
            get {
                return this.showYAxisTitleField;
            }
            set {
                this.showYAxisTitleField = value;
                this.RaisePropertyChanged("ShowYAxisTitle");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShowYAxisTitleSpecified {
            get {
                return this.showYAxisTitleFieldSpecified;
            }
            set {
                this.showYAxisTitleFieldSpecified = value;
                this.RaisePropertyChanged("ShowYAxisTitleSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ShowYAxisScale {
            get {
                return this.showYAxisScaleField;
            }
            set {
                this.showYAxisScaleField = value;
                this.RaisePropertyChanged("ShowYAxisScale");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShowYAxisScaleSpecified {
            get {
                return this.showYAxisScaleFieldSpecified;
            }
            set {
                this.showYAxisScaleFieldSpecified = value;
                this.RaisePropertyChanged("ShowYAxisScaleSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ShowHorizontalGridLinesMajor {
            get {
                return this.showHorizontalGridLinesMajorField;
            }
            set {
                this.showHorizontalGridLinesMajorField = value;
                this.RaisePropertyChanged("ShowHorizontalGridLinesMajor");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShowHorizontalGridLinesMajorSpecified {
            get {
                return this.showHorizontalGridLinesMajorFieldSpecified;
            }
            set {
                this.showHorizontalGridLinesMajorFieldSpecified = value;
                this.RaisePropertyChanged("ShowHorizontalGridLinesMajorSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ShowHorizontalGridLinesMinor {
            get {
                return this.showHorizontalGridLinesMinorField;
            }
            set {
                this.showHorizontalGridLinesMinorField = value;
                this.RaisePropertyChanged("ShowHorizontalGridLinesMinor");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShowHorizontalGridLinesMinorSpecified {
            get {
                return this.showHorizontalGridLinesMinorFieldSpecified;
            }
            set {
                this.showHorizontalGridLinesMinorFieldSpecified = value;
                this.RaisePropertyChanged("ShowHorizontalGridLinesMinorSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ShowVerticalGridLinesMajor {
            get {
                return this.showVerticalGridLinesMajorField;
            }
            set {
                this.showVerticalGridLinesMajorField = value;
                this.RaisePropertyChanged("ShowVerticalGridLinesMajor");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShowVerticalGridLinesMajorSpecified {
            get {
                return this.showVerticalGridLinesMajorFieldSpecified;
            }
            set {
                this.showVerticalGridLinesMajorFieldSpecified = value;
                this.RaisePropertyChanged("ShowVerticalGridLinesMajorSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ShowVerticalGridLinesMinor {
            get {
                return this.showVerticalGridLinesMinorField;
            }
            set {
                this.showVerticalGridLinesMinorField = value;
                this.RaisePropertyChanged("ShowVerticalGridLinesMinor");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShowVerticalGridLinesMinorSpecified {
            get {
                return this.showVerticalGridLinesMinorFieldSpecified;
            }
            set {
                this.showVerticalGridLinesMinorFieldSpecified = value;
                this.RaisePropertyChanged("ShowVerticalGridLinesMinorSpecified");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
