namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;
    using NormeRex.Data.Report;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/ReportSchema", AnonymousType=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ReportChart : BaseReportElementWithId, IAxisCrosses {
        
        private ReportChartAxis[] axisField;
        
        private ReportChartFitLine fitLineField;
        
        private ReportChartSeries[] dataField;
        
        private ReportChartType typeField;
        
        private CustomizableChartType customizableChartTypeField;
        
        private bool customizableChartTypeFieldSpecified;
        
        private string titleField;
        
        private Position legendPositionField;
        
        private bool legendPositionFieldSpecified;
        
        private string widthField;
        
        private string heightField;
        
        private uint htmlWidthField;
        
        private bool htmlWidthFieldSpecified;
        
        private uint htmlHeightField;
        
        private bool htmlHeightFieldSpecified;
        
        private string watermarkTextField;
        
        private double watermarkTransparencyField;
        
        private bool watermarkTransparencyFieldSpecified;
        
        private string plotAreaFillColourField;
        
        private ReportChartSize sizeField;
        
        private bool sizeFieldSpecified;
        
        private AxisCrosses verticalAxisCrossesField;
        
        private bool verticalAxisCrossesFieldSpecified;
        
        private double verticalAxisCrossesValueField;
        
        private AxisCrosses horizontalAxisCrossesField;
        
        private bool horizontalAxisCrossesFieldSpecified;
        
        private double horizontalAxisCrossesValueField;
        
        private bool showLegendsField;
        
        private bool showLegendsFieldSpecified;
        
        private bool showTitleField;
        
        private bool showTitleFieldSpecified;
        
        private bool showBorderField;
        
        private bool showBorderFieldSpecified;
        
        public ReportChart() {
            this.verticalAxisCrossesValueField = 0D;
            this.horizontalAxisCrossesValueField = 0D;
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Axis")]
        public ReportChartAxis[] Axis {
            get {
                return this.axisField;
            }
            set {
                this.axisField = value;
                this.RaisePropertyChanged("Axis");
            }
        }
        
        public ReportChartFitLine FitLine {
            get {
                return this.fitLineField;
            }
            set {
                this.fitLineField = value;
                this.RaisePropertyChanged("FitLine");
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Series", IsNullable=false)]
        public ReportChartSeries[] Data {
            get {
                return this.dataField;
            }
            set {
                this.dataField = value;
                this.RaisePropertyChanged("Data");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ReportChartType Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
                this.RaisePropertyChanged("Type");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public CustomizableChartType CustomizableChartType {
            get {
                return this.customizableChartTypeField;
            }
            set {
                this.customizableChartTypeField = value;
                this.RaisePropertyChanged("CustomizableChartType");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CustomizableChartTypeSpecified {
            get {
                return this.customizableChartTypeFieldSpecified;
            }
            set {
                this.customizableChartTypeFieldSpecified = value;
                this.RaisePropertyChanged("CustomizableChartTypeSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
                this.RaisePropertyChanged("Title");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public Position LegendPosition {
            get {
                return this.legendPositionField;
            }
            set {
                this.legendPositionField = value;
                this.RaisePropertyChanged("LegendPosition");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LegendPositionSpecified {
            get {
                return this.legendPositionFieldSpecified;
            }
            set {
                this.legendPositionFieldSpecified = value;
                this.RaisePropertyChanged("LegendPositionSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://www.normerex.com/ReportExcelRender")]
        public string Width {
            get {
                return this.widthField;
            }
            set {
                this.widthField = value;
                this.RaisePropertyChanged("Width");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://www.normerex.com/ReportExcelRender")]
        public string Height {
            get {
                return this.heightField;
            }
            set {
                this.heightField = value;
                this.RaisePropertyChanged("Height");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://www.normerex.com/ReportHtmlRender")]
        public uint HtmlWidth {
            get {
                return this.htmlWidthField;
            }
            set {
                this.htmlWidthField = value;
                this.RaisePropertyChanged("HtmlWidth");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HtmlWidthSpecified {
            get {
                return this.htmlWidthFieldSpecified;
            }
            set {
                this.htmlWidthFieldSpecified = value;
                this.RaisePropertyChanged("HtmlWidthSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://www.normerex.com/ReportHtmlRender")]
        public uint HtmlHeight {
            get {
                return this.htmlHeightField;
            }
            set {
                this.htmlHeightField = value;
                this.RaisePropertyChanged("HtmlHeight");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HtmlHeightSpecified {
            get {
                return this.htmlHeightFieldSpecified;
            }
            set {
                this.htmlHeightFieldSpecified = value;
                this.RaisePropertyChanged("HtmlHeightSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string WatermarkText {
            get {
                return this.watermarkTextField;
            }
            set {
                this.watermarkTextField = value;
                this.RaisePropertyChanged("WatermarkText");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double WatermarkTransparency {
            get {
                return this.watermarkTransparencyField;
            }
            set {
                this.watermarkTransparencyField = value;
                this.RaisePropertyChanged("WatermarkTransparency");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WatermarkTransparencySpecified {
            get {
                return this.watermarkTransparencyFieldSpecified;
            }
            set {
                this.watermarkTransparencyFieldSpecified = value;
                this.RaisePropertyChanged("WatermarkTransparencySpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PlotAreaFillColour {
            get {
                return this.plotAreaFillColourField;
            }
            set {
                this.plotAreaFillColourField = value;
                this.RaisePropertyChanged("PlotAreaFillColour");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://www.normerex.com/ReportWordRender")]
        public ReportChartSize Size {
            get {
                return this.sizeField;
            }
            set {
                this.sizeField = value;
                this.RaisePropertyChanged("Size");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SizeSpecified {
            get {
                return this.sizeFieldSpecified;
            }
            set {
                this.sizeFieldSpecified = value;
                this.RaisePropertyChanged("SizeSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public AxisCrosses VerticalAxisCrosses {
            get {
                return this.verticalAxisCrossesField;
            }
            set {
                this.verticalAxisCrossesField = value;
                this.RaisePropertyChanged("VerticalAxisCrosses");
            }
        }
        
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
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(0D)]
        public double VerticalAxisCrossesValue {
            get {
                return this.verticalAxisCrossesValueField;
            }
            set {
                this.verticalAxisCrossesValueField = value;
                this.RaisePropertyChanged("VerticalAxisCrossesValue");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public AxisCrosses HorizontalAxisCrosses {
            get {
                return this.horizontalAxisCrossesField;
            }
            set {
                this.horizontalAxisCrossesField = value;
                this.RaisePropertyChanged("HorizontalAxisCrosses");
            }
        }
        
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
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(0D)]
        public double HorizontalAxisCrossesValue {
            get {
                return this.horizontalAxisCrossesValueField;
            }
            set {
                this.horizontalAxisCrossesValueField = value;
                this.RaisePropertyChanged("HorizontalAxisCrossesValue");
            }
        }
        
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
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/ReportSchema", AnonymousType=true)]
    public class ReportChartAxis : object, System.ComponentModel.INotifyPropertyChanged, IReportChartAxis {
        
        private ReportChartAxisID idField;
        
        private ReportChartAxisType typeField;
        
        private double minField;
        
        private bool minFieldSpecified;
        
        private double maxField;
        
        private bool maxFieldSpecified;
        
        private double axisLogBaseField;
        
        private bool axisLogBaseFieldSpecified;
        
        private double customizationMinField;
        
        private bool customizationMinFieldSpecified;
        
        private double customizationMaxField;
        
        private bool customizationMaxFieldSpecified;
        
        private string titleField;
        
        private double majorUnitsField;
        
        private bool majorUnitsFieldSpecified;
        
        private double minorUnitsField;
        
        private bool minorUnitsFieldSpecified;
        
        private string numberFormatField;
        
        private bool showScaleField;
        
        private bool showScaleFieldSpecified;
        
        private bool showTitleField;
        
        private bool showTitleFieldSpecified;
        
        private bool showGridLinesMajorField;
        
        private bool showGridLinesMajorFieldSpecified;
        
        private bool showGridLinesMinorField;
        
        private bool showGridLinesMinorFieldSpecified;
        
        private System.ComponentModel.PropertyChangedEventHandler propertyChanged;
        
        public ReportChartAxis() {
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ReportChartAxisID Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
                this.RaisePropertyChanged("Id");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ReportChartAxisType Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
                this.RaisePropertyChanged("Type");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double Min {
            get {
                return this.minField;
            }
            set {
                this.minField = value;
                this.RaisePropertyChanged("Min");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MinSpecified {
            get {
                return this.minFieldSpecified;
            }
            set {
                this.minFieldSpecified = value;
                this.RaisePropertyChanged("MinSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double Max {
            get {
                return this.maxField;
            }
            set {
                this.maxField = value;
                this.RaisePropertyChanged("Max");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaxSpecified {
            get {
                return this.maxFieldSpecified;
            }
            set {
                this.maxFieldSpecified = value;
                this.RaisePropertyChanged("MaxSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double AxisLogBase {
            get {
                return this.axisLogBaseField;
            }
            set {
                this.axisLogBaseField = value;
                this.RaisePropertyChanged("AxisLogBase");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AxisLogBaseSpecified {
            get {
                return this.axisLogBaseFieldSpecified;
            }
            set {
                this.axisLogBaseFieldSpecified = value;
                this.RaisePropertyChanged("AxisLogBaseSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double CustomizationMin {
            get {
                return this.customizationMinField;
            }
            set {
                this.customizationMinField = value;
                this.RaisePropertyChanged("CustomizationMin");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CustomizationMinSpecified {
            get {
                return this.customizationMinFieldSpecified;
            }
            set {
                this.customizationMinFieldSpecified = value;
                this.RaisePropertyChanged("CustomizationMinSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double CustomizationMax {
            get {
                return this.customizationMaxField;
            }
            set {
                this.customizationMaxField = value;
                this.RaisePropertyChanged("CustomizationMax");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CustomizationMaxSpecified {
            get {
                return this.customizationMaxFieldSpecified;
            }
            set {
                this.customizationMaxFieldSpecified = value;
                this.RaisePropertyChanged("CustomizationMaxSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
                this.RaisePropertyChanged("Title");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double MajorUnits {
            get {
                return this.majorUnitsField;
            }
            set {
                this.majorUnitsField = value;
                this.RaisePropertyChanged("MajorUnits");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MajorUnitsSpecified {
            get {
                return this.majorUnitsFieldSpecified;
            }
            set {
                this.majorUnitsFieldSpecified = value;
                this.RaisePropertyChanged("MajorUnitsSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double MinorUnits {
            get {
                return this.minorUnitsField;
            }
            set {
                this.minorUnitsField = value;
                this.RaisePropertyChanged("MinorUnits");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MinorUnitsSpecified {
            get {
                return this.minorUnitsFieldSpecified;
            }
            set {
                this.minorUnitsFieldSpecified = value;
                this.RaisePropertyChanged("MinorUnitsSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string NumberFormat {
            get {
                return this.numberFormatField;
            }
            set {
                this.numberFormatField = value;
                this.RaisePropertyChanged("NumberFormat");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ShowScale {
            get {
                return this.showScaleField;
            }
            set {
                this.showScaleField = value;
                this.RaisePropertyChanged("ShowScale");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShowScaleSpecified {
            get {
                return this.showScaleFieldSpecified;
            }
            set {
                this.showScaleFieldSpecified = value;
                this.RaisePropertyChanged("ShowScaleSpecified");
            }
        }
        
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
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ShowGridLinesMajor {
            get {
                return this.showGridLinesMajorField;
            }
            set {
                this.showGridLinesMajorField = value;
                this.RaisePropertyChanged("ShowGridLinesMajor");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShowGridLinesMajorSpecified {
            get {
                return this.showGridLinesMajorFieldSpecified;
            }
            set {
                this.showGridLinesMajorFieldSpecified = value;
                this.RaisePropertyChanged("ShowGridLinesMajorSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ShowGridLinesMinor {
            get {
                return this.showGridLinesMinorField;
            }
            set {
                this.showGridLinesMinorField = value;
                this.RaisePropertyChanged("ShowGridLinesMinor");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShowGridLinesMinorSpecified {
            get {
                return this.showGridLinesMinorFieldSpecified;
            }
            set {
                this.showGridLinesMinorFieldSpecified = value;
                this.RaisePropertyChanged("ShowGridLinesMinorSpecified");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            add {
                System.ComponentModel.PropertyChangedEventHandler propertyChanged;
                propertyChanged = this.propertyChanged;
                System.ComponentModel.PropertyChangedEventHandler propertyChanged2;
                do {
                    propertyChanged2 = propertyChanged;
                    System.ComponentModel.PropertyChangedEventHandler propertyChanged3;
                    propertyChanged3 = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(propertyChanged2, value)));
                    propertyChanged = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, propertyChanged3, propertyChanged2);
                }
                while ((propertyChanged != propertyChanged2));
            }
            remove {
                System.ComponentModel.PropertyChangedEventHandler propertyChanged;
                propertyChanged = this.propertyChanged;
                System.ComponentModel.PropertyChangedEventHandler propertyChanged2;
                do {
                    propertyChanged2 = propertyChanged;
                    System.ComponentModel.PropertyChangedEventHandler propertyChanged3;
                    propertyChanged3 = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(propertyChanged2, value)));
                    propertyChanged = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, propertyChanged3, propertyChanged2);
                }
                while ((propertyChanged != propertyChanged2));
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged;
            propertyChanged = this.propertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/ReportSchema", AnonymousType=true)]
    public class ReportChartFitLine : object, System.ComponentModel.INotifyPropertyChanged {
        
        private ReportChartFitLineType typeField;
        
        private System.ComponentModel.PropertyChangedEventHandler propertyChanged;
        
        public ReportChartFitLine() {
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ReportChartFitLineType Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
                this.RaisePropertyChanged("Type");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            add {
                System.ComponentModel.PropertyChangedEventHandler propertyChanged;
                propertyChanged = this.propertyChanged;
                System.ComponentModel.PropertyChangedEventHandler propertyChanged2;
                do {
                    propertyChanged2 = propertyChanged;
                    System.ComponentModel.PropertyChangedEventHandler propertyChanged3;
                    propertyChanged3 = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(propertyChanged2, value)));
                    propertyChanged = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, propertyChanged3, propertyChanged2);
                }
                while ((propertyChanged != propertyChanged2));
            }
            remove {
                System.ComponentModel.PropertyChangedEventHandler propertyChanged;
                propertyChanged = this.propertyChanged;
                System.ComponentModel.PropertyChangedEventHandler propertyChanged2;
                do {
                    propertyChanged2 = propertyChanged;
                    System.ComponentModel.PropertyChangedEventHandler propertyChanged3;
                    propertyChanged3 = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(propertyChanged2, value)));
                    propertyChanged = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, propertyChanged3, propertyChanged2);
                }
                while ((propertyChanged != propertyChanged2));
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged;
            propertyChanged = this.propertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
