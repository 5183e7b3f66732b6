namespace NormeRex.Data.Xml {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/ReportSchema")]
    public class TableCellRep : CellRepBase {
        
        private ThumbPlot thumbPlotField;
        
        private XYData xYDataField;
        
        private Heatmap heatmapField;
        
        private string[] textField;
        
        private string backColourField;
        
        private string foreColourField;
        
        private bool strikethroughField;
        
        private StockImageType stockImageIconField;
        
        private bool stockImageIconFieldSpecified;
        
        private bool formatAsTextField;
        
        private bool formatAsTextFieldSpecified;
        
        private bool repSeparatorField;
        
        public TableCellRep() {
            this.strikethroughField = false;
            this.repSeparatorField = false;
        }
        
        /// <remarks/>
        public ThumbPlot ThumbPlot {
            get {
                return this.thumbPlotField;
            }
            set {
                this.thumbPlotField = value;
                this.RaisePropertyChanged("ThumbPlot");
            }
        }
        
        /// <remarks/>
        public XYData XYData {
            get {
                return this.xYDataField;
            }
            set {
                this.xYDataField = value;
                this.RaisePropertyChanged("XYData");
            }
        }
        
        /// <remarks/>
        public Heatmap Heatmap {
            get {
                return this.heatmapField;
            }
            set {
                this.heatmapField = value;
                this.RaisePropertyChanged("Heatmap");
            }
        }
        
        /// <remarks/>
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
        
        /// <remarks/>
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
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ForeColour {
            get {
                return this.foreColourField;
            }
            set {
                this.foreColourField = value;
                this.RaisePropertyChanged("ForeColour");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool Strikethrough {
            get {
                return this.strikethroughField;
            }
            set {
                this.strikethroughField = value;
                this.RaisePropertyChanged("Strikethrough");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public StockImageType StockImageIcon {
            get {
                return this.stockImageIconField;
            }
            set {
                this.stockImageIconField = value;
                this.RaisePropertyChanged("StockImageIcon");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StockImageIconSpecified {
            get {
                return this.stockImageIconFieldSpecified;
            }
            set {
                this.stockImageIconFieldSpecified = value;
                this.RaisePropertyChanged("StockImageIconSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://www.normerex.com/ReportExcelRender")]
        public bool FormatAsText {
            get {
                return this.formatAsTextField;
            }
            set {
                this.formatAsTextField = value;
                this.RaisePropertyChanged("FormatAsText");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FormatAsTextSpecified {
            get {
                return this.formatAsTextFieldSpecified;
            }
            set {
                this.formatAsTextFieldSpecified = value;
                this.RaisePropertyChanged("FormatAsTextSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool RepSeparator {
            get {
                return this.repSeparatorField;
            }
            set {
                this.repSeparatorField = value;
                this.RaisePropertyChanged("RepSeparator");
            }
        }
    }
}
