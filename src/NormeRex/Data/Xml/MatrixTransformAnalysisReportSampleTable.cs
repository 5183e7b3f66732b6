namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class MatrixTransformAnalysisReportSampleTable : ThumbPlotItemBase {
        
        private string typesField;
        
        private SampleGroupNumbers sampleGroupNumbersField;
        
        private MatrixTransformAnalysisReportSampleTableFieldData fieldDataField;
        
        private bool fieldDataFieldSpecified;
        
        private MatrixTransformAnalysisReportSampleTableRepOrientation repOrientationField;
        
        private bool repOrientationFieldSpecified;
        
        private bool includeThumbPlotsField;
        
        private bool includeThumbPlotsFieldSpecified;
        
        private bool includePositionsField;
        
        private bool includePositionsFieldSpecified;
        
        private bool includeSampleNumbersField;
        
        private bool includeSampleNumbersFieldSpecified;
        
        private bool includeSampleIconsField;
        
        private bool includeSampleIconsFieldSpecified;
        
        private bool orderField;
        
        private bool orderFieldSpecified;
        
        private int orderByColumnField;
        
        private bool orderByColumnFieldSpecified;
        
        private MatrixTransformAnalysisReportSampleTableOrderBySequence orderBySequenceField;
        
        private bool orderBySequenceFieldSpecified;
        
        private bool limitField;
        
        private bool limitFieldSpecified;
        
        private int limitRowsField;
        
        private bool limitRowsFieldSpecified;
        
        private bool filterField;
        
        private bool filterFieldSpecified;
        
        private int filterRowsByColumnField;
        
        private bool filterRowsByColumnFieldSpecified;
        
        private string filterRowsField;
        
        private string filterRowsRegularExpressionField;
        
        private string filterRowsNumericExpressionField;
        
        private bool filterColumnHideField;
        
        private XYDataDisplayType xYDataField;
        
        private ScanDataDisplayType scanDataField;
        
        private string positionsTextField;
        
        private string sampleNumbersTextField;
        
        public MatrixTransformAnalysisReportSampleTable() {
            this.sampleGroupNumbersField = NormeRex.Data.Xml.SampleGroupNumbers.Include;
            this.filterColumnHideField = false;
            this.xYDataField = XYDataDisplayType.ThumbPlot;
            this.scanDataField = ScanDataDisplayType.ThumbPlot;
        }
        
        /// <remarks/>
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
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(NormeRex.Data.Xml.SampleGroupNumbers.Include)]
        public SampleGroupNumbers SampleGroupNumbers {
            get {
                return this.sampleGroupNumbersField;
            }
            set {
                this.sampleGroupNumbersField = value;
                this.RaisePropertyChanged("SampleGroupNumbers");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public MatrixTransformAnalysisReportSampleTableFieldData FieldData {
            get {
                return this.fieldDataField;
            }
            set {
                this.fieldDataField = value;
                this.RaisePropertyChanged("FieldData");
            }
        }
        
        /// <remarks/>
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
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public MatrixTransformAnalysisReportSampleTableRepOrientation RepOrientation {
            get {
                return this.repOrientationField;
            }
            set {
                this.repOrientationField = value;
                this.RaisePropertyChanged("RepOrientation");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RepOrientationSpecified {
            get {
                return this.repOrientationFieldSpecified;
            }
            set {
                this.repOrientationFieldSpecified = value;
                this.RaisePropertyChanged("RepOrientationSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IncludeThumbPlots {
            get {
                return this.includeThumbPlotsField;
            }
            set {
                this.includeThumbPlotsField = value;
                this.RaisePropertyChanged("IncludeThumbPlots");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncludeThumbPlotsSpecified {
            get {
                return this.includeThumbPlotsFieldSpecified;
            }
            set {
                this.includeThumbPlotsFieldSpecified = value;
                this.RaisePropertyChanged("IncludeThumbPlotsSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IncludePositions {
            get {
                return this.includePositionsField;
            }
            set {
                this.includePositionsField = value;
                this.RaisePropertyChanged("IncludePositions");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncludePositionsSpecified {
            get {
                return this.includePositionsFieldSpecified;
            }
            set {
                this.includePositionsFieldSpecified = value;
                this.RaisePropertyChanged("IncludePositionsSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IncludeSampleNumbers {
            get {
                return this.includeSampleNumbersField;
            }
            set {
                this.includeSampleNumbersField = value;
                this.RaisePropertyChanged("IncludeSampleNumbers");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncludeSampleNumbersSpecified {
            get {
                return this.includeSampleNumbersFieldSpecified;
            }
            set {
                this.includeSampleNumbersFieldSpecified = value;
                this.RaisePropertyChanged("IncludeSampleNumbersSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IncludeSampleIcons {
            get {
                return this.includeSampleIconsField;
            }
            set {
                this.includeSampleIconsField = value;
                this.RaisePropertyChanged("IncludeSampleIcons");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncludeSampleIconsSpecified {
            get {
                return this.includeSampleIconsFieldSpecified;
            }
            set {
                this.includeSampleIconsFieldSpecified = value;
                this.RaisePropertyChanged("IncludeSampleIconsSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Order {
            get {
                return this.orderField;
            }
            set {
                this.orderField = value;
                this.RaisePropertyChanged("Order");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OrderSpecified {
            get {
                return this.orderFieldSpecified;
            }
            set {
                this.orderFieldSpecified = value;
                this.RaisePropertyChanged("OrderSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int OrderByColumn {
            get {
                return this.orderByColumnField;
            }
            set {
                this.orderByColumnField = value;
                this.RaisePropertyChanged("OrderByColumn");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OrderByColumnSpecified {
            get {
                return this.orderByColumnFieldSpecified;
            }
            set {
                this.orderByColumnFieldSpecified = value;
                this.RaisePropertyChanged("OrderByColumnSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public MatrixTransformAnalysisReportSampleTableOrderBySequence OrderBySequence {
            get {
                return this.orderBySequenceField;
            }
            set {
                this.orderBySequenceField = value;
                this.RaisePropertyChanged("OrderBySequence");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OrderBySequenceSpecified {
            get {
                return this.orderBySequenceFieldSpecified;
            }
            set {
                this.orderBySequenceFieldSpecified = value;
                this.RaisePropertyChanged("OrderBySequenceSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Limit {
            get {
                return this.limitField;
            }
            set {
                this.limitField = value;
                this.RaisePropertyChanged("Limit");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LimitSpecified {
            get {
                return this.limitFieldSpecified;
            }
            set {
                this.limitFieldSpecified = value;
                this.RaisePropertyChanged("LimitSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int LimitRows {
            get {
                return this.limitRowsField;
            }
            set {
                this.limitRowsField = value;
                this.RaisePropertyChanged("LimitRows");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LimitRowsSpecified {
            get {
                return this.limitRowsFieldSpecified;
            }
            set {
                this.limitRowsFieldSpecified = value;
                this.RaisePropertyChanged("LimitRowsSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Filter {
            get {
                return this.filterField;
            }
            set {
                this.filterField = value;
                this.RaisePropertyChanged("Filter");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FilterSpecified {
            get {
                return this.filterFieldSpecified;
            }
            set {
                this.filterFieldSpecified = value;
                this.RaisePropertyChanged("FilterSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int FilterRowsByColumn {
            get {
                return this.filterRowsByColumnField;
            }
            set {
                this.filterRowsByColumnField = value;
                this.RaisePropertyChanged("FilterRowsByColumn");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FilterRowsByColumnSpecified {
            get {
                return this.filterRowsByColumnFieldSpecified;
            }
            set {
                this.filterRowsByColumnFieldSpecified = value;
                this.RaisePropertyChanged("FilterRowsByColumnSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FilterRows {
            get {
                return this.filterRowsField;
            }
            set {
                this.filterRowsField = value;
                this.RaisePropertyChanged("FilterRows");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FilterRowsRegularExpression {
            get {
                return this.filterRowsRegularExpressionField;
            }
            set {
                this.filterRowsRegularExpressionField = value;
                this.RaisePropertyChanged("FilterRowsRegularExpression");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FilterRowsNumericExpression {
            get {
                return this.filterRowsNumericExpressionField;
            }
            set {
                this.filterRowsNumericExpressionField = value;
                this.RaisePropertyChanged("FilterRowsNumericExpression");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool FilterColumnHide {
            get {
                return this.filterColumnHideField;
            }
            set {
                this.filterColumnHideField = value;
                this.RaisePropertyChanged("FilterColumnHide");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(XYDataDisplayType.ThumbPlot)]
        public XYDataDisplayType XYData {
            get {
                return this.xYDataField;
            }
            set {
                this.xYDataField = value;
                this.RaisePropertyChanged("XYData");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(ScanDataDisplayType.ThumbPlot)]
        public ScanDataDisplayType ScanData {
            get {
                return this.scanDataField;
            }
            set {
                this.scanDataField = value;
                this.RaisePropertyChanged("ScanData");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PositionsText {
            get {
                return this.positionsTextField;
            }
            set {
                this.positionsTextField = value;
                this.RaisePropertyChanged("PositionsText");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SampleNumbersText {
            get {
                return this.sampleNumbersTextField;
            }
            set {
                this.sampleNumbersTextField = value;
                this.RaisePropertyChanged("SampleNumbersText");
            }
        }
    }
}
