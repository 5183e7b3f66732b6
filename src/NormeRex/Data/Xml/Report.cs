namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("Chart", Namespace="", IsNullable=false)]
    public class ChartType : object, System.ComponentModel.INotifyPropertyChanged, NormeRex.Data.Report.IAxisCrosses {
        
        private ChartTypeAxis[] axisField;
        
        private ChartTypeFitLine fitLineField;
        
        private ChartTypeData dataField;
        
        private ChartTypeContent[] descriptionField;
        
        private CustomizableChartType customizableChartTypeField;
        
        private bool customizableChartTypeFieldSpecified;
        
        private string idField;
        
        private ChartTypeType typeField;
        
        private string titleField;
        
        private bool showTitleField;
        
        private bool showTitleFieldSpecified;
        
        private Position legendPositionField;
        
        private bool legendPositionFieldSpecified;
        
        private bool kineticSubsetSelectionField;
        
        private double kineticSubsetSelectorLeftField;
        
        private double kineticSubsetSelectorRightField;
        
        private string kineticSubsetSelectorColourField;
        
        private int kineticSubsetSelectorWidthField;
        
        private DashTypes kineticSubsetSelectorDashTypeField;
        
        private AxisCrosses verticalAxisCrossesField;
        
        private bool verticalAxisCrossesFieldSpecified;
        
        private double verticalAxisCrossesValueField;
        
        private AxisCrosses horizontalAxisCrossesField;
        
        private bool horizontalAxisCrossesFieldSpecified;
        
        private double horizontalAxisCrossesValueField;
        
        private YAxisAlignment yAxisPositionField;
        
        private TagSelection tagSelectionField;
        
        private bool legendShowField;
        
        private string tagKeyField;
        
        private string chartWidthField;
        
        private string chartHeightField;
        
        private bool showBorderField;
        
        private bool showBorderFieldSpecified;

        public ChartType() {
            this.kineticSubsetSelectionField = false;
            this.kineticSubsetSelectorLeftField = double.NaN;
            this.kineticSubsetSelectorRightField = double.NaN;
            this.kineticSubsetSelectorColourField = "Black";
            this.kineticSubsetSelectorWidthField = 1;
            this.kineticSubsetSelectorDashTypeField = DashTypes.Solid;
            this.verticalAxisCrossesValueField = 0D;
            this.horizontalAxisCrossesValueField = 0D;
            this.yAxisPositionField = YAxisAlignment.Left;
            this.tagSelectionField = TagSelection.Multi;
            this.legendShowField = true;
        }

        [System.Xml.Serialization.XmlElementAttribute("Axis")]
        public ChartTypeAxis[] Axis {
            get {
                return this.axisField;
            }
            set {
                this.axisField = value;
                this.RaisePropertyChanged("Axis");
            }
        }

        public ChartTypeFitLine FitLine {
            get {
                return this.fitLineField;
            }
            set {
                this.fitLineField = value;
                this.RaisePropertyChanged("FitLine");
            }
        }

        public ChartTypeData Data {
            get {
                return this.dataField;
            }
            set {
                this.dataField = value;
                this.RaisePropertyChanged("Data");
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("Content", IsNullable=false)]
        public ChartTypeContent[] Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
                this.RaisePropertyChanged("Description");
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
        public string Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
                this.RaisePropertyChanged("Id");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ChartTypeType Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
                this.RaisePropertyChanged("Type");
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

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool KineticSubsetSelection {
            get {
                return this.kineticSubsetSelectionField;
            }
            set {
                this.kineticSubsetSelectionField = value;
                this.RaisePropertyChanged("KineticSubsetSelection");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(double.NaN)]
        public double KineticSubsetSelectorLeft {
            get {
                return this.kineticSubsetSelectorLeftField;
            }
            set {
                this.kineticSubsetSelectorLeftField = value;
                this.RaisePropertyChanged("KineticSubsetSelectorLeft");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(double.NaN)]
        public double KineticSubsetSelectorRight {
            get {
                return this.kineticSubsetSelectorRightField;
            }
            set {
                this.kineticSubsetSelectorRightField = value;
                this.RaisePropertyChanged("KineticSubsetSelectorRight");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute("Black")]
        public string KineticSubsetSelectorColour {
            get {
                return this.kineticSubsetSelectorColourField;
            }
            set {
                this.kineticSubsetSelectorColourField = value;
                this.RaisePropertyChanged("KineticSubsetSelectorColour");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(1)]
        public int KineticSubsetSelectorWidth {
            get {
                return this.kineticSubsetSelectorWidthField;
            }
            set {
                this.kineticSubsetSelectorWidthField = value;
                this.RaisePropertyChanged("KineticSubsetSelectorWidth");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(DashTypes.Solid)]
        public DashTypes KineticSubsetSelectorDashType {
            get {
                return this.kineticSubsetSelectorDashTypeField;
            }
            set {
                this.kineticSubsetSelectorDashTypeField = value;
                this.RaisePropertyChanged("KineticSubsetSelectorDashType");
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
        [System.ComponentModel.DefaultValueAttribute(YAxisAlignment.Left)]
        public YAxisAlignment YAxisPosition {
            get {
                return this.yAxisPositionField;
            }
            set {
                this.yAxisPositionField = value;
                this.RaisePropertyChanged("YAxisPosition");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(TagSelection.Multi)]
        public TagSelection TagSelection {
            get {
                return this.tagSelectionField;
            }
            set {
                this.tagSelectionField = value;
                this.RaisePropertyChanged("TagSelection");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool LegendShow {
            get {
                return this.legendShowField;
            }
            set {
                this.legendShowField = value;
                this.RaisePropertyChanged("LegendShow");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TagKey {
            get {
                return this.tagKeyField;
            }
            set {
                this.tagKeyField = value;
                this.RaisePropertyChanged("TagKey");
            }
        }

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
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ChartTypeAxis : object, System.ComponentModel.INotifyPropertyChanged, IReportChartAxis {
        
        private ChartTypeAxisID idField;
        
        private ChartTypeAxisType typeField;
        
        private ChartTypeAxisNumberType numberTypeField;
        
        private bool numberTypeFieldSpecified;
        
        private TimeKineticScaleType timeKineticScaleTypeField;
        
        private bool timeKineticScaleTypeFieldSpecified;
        
        private string titleField;
        
        private double minField;
        
        private bool minFieldSpecified;
        
        private double maxField;
        
        private bool maxFieldSpecified;
        
        private double customizationMinField;

        private bool customizationMinFieldSpecified;
        
        private double customizationMaxField;

        private bool customizationMaxFieldSpecified;
        
        private double majorUnitsField;
        
        private bool majorUnitsFieldSpecified;
        
        private double minorUnitsField;
        
        private bool minorUnitsFieldSpecified;
        
        private string numberFormatField;
        
        private bool showTitleField;
        
        private bool showTitleFieldSpecified;
        
        private bool showScaleField;
        
        private bool showScaleFieldSpecified;
        
        private bool showGridLinesMajorField;
        
        private bool showGridLinesMajorFieldSpecified;
        
        private bool showGridLinesMinorField;
        
        private bool showGridLinesMinorFieldSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ChartTypeAxisID Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
                this.RaisePropertyChanged("Id");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ChartTypeAxisType Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
                this.RaisePropertyChanged("Type");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ChartTypeAxisNumberType NumberType {
            get {
                return this.numberTypeField;
            }
            set {
                this.numberTypeField = value;
                this.RaisePropertyChanged("NumberType");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NumberTypeSpecified {
            get {
                return this.numberTypeFieldSpecified;
            }
            set {
                this.numberTypeFieldSpecified = value;
                this.RaisePropertyChanged("NumberTypeSpecified");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public TimeKineticScaleType TimeKineticScaleType {
            get {
                return this.timeKineticScaleTypeField;
            }
            set {
                this.timeKineticScaleTypeField = value;
                this.RaisePropertyChanged("TimeKineticScaleType");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TimeKineticScaleTypeSpecified {
            get {
                return this.timeKineticScaleTypeFieldSpecified;
            }
            set {
                this.timeKineticScaleTypeFieldSpecified = value;
                this.RaisePropertyChanged("TimeKineticScaleTypeSpecified");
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
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/ReportSchema")]
    public class Heatmap : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string backColourField;
        
        private bool flaggedField;
        
        private bool flaggedFieldSpecified;
        
        private int positionWidthField;
        
        private bool positionWidthFieldSpecified;
        
        private string[] textField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string BackColour {
            get {
                return this.backColourField;
            }
            set {
                this.backColourField = value;
                this.RaisePropertyChanged("BackColour");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Flagged {
            get {
                return this.flaggedField;
            }
            set {
                this.flaggedField = value;
                this.RaisePropertyChanged("Flagged");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FlaggedSpecified {
            get {
                return this.flaggedFieldSpecified;
            }
            set {
                this.flaggedFieldSpecified = value;
                this.RaisePropertyChanged("FlaggedSpecified");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int PositionWidth {
            get {
                return this.positionWidthField;
            }
            set {
                this.positionWidthField = value;
                this.RaisePropertyChanged("PositionWidth");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PositionWidthSpecified {
            get {
                return this.positionWidthFieldSpecified;
            }
            set {
                this.positionWidthFieldSpecified = value;
                this.RaisePropertyChanged("PositionWidthSpecified");
            }
        }

        [System.Xml.Serialization.XmlTextAttribute()]
        public string[] Text {
            get {
                return this.textField;
            }
            set {
                this.textField = value;
                this.RaisePropertyChanged("Text");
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/ReportSchema")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RepRepeater))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TableCellRep))]
    public abstract class CellRepBase : object, System.ComponentModel.INotifyPropertyChanged {
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/ReportSchema")]
    public class RepRepeater : CellRepBase {
        
        private CellRepBase itemField;
        
        private string sequenceField;
        
        private string startField;
        
        private string endField;
        
        private string indexNameField;

        [System.Xml.Serialization.XmlElementAttribute("Repeater", typeof(RepRepeater))]
        [System.Xml.Serialization.XmlElementAttribute("Rep", typeof(TableCellRep))]
        public CellRepBase Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
                this.RaisePropertyChanged("Item");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Sequence {
            get {
                return this.sequenceField;
            }
            set {
                this.sequenceField = value;
                this.RaisePropertyChanged("Sequence");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Start {
            get {
                return this.startField;
            }
            set {
                this.startField = value;
                this.RaisePropertyChanged("Start");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string End {
            get {
                return this.endField;
            }
            set {
                this.endField = value;
                this.RaisePropertyChanged("End");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string IndexName {
            get {
                return this.indexNameField;
            }
            set {
                this.indexNameField = value;
                this.RaisePropertyChanged("IndexName");
            }
        }
    }
}
