namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EvaluableTableCell))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TableCell))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/ReportSchema")]
    public abstract partial class TableCellBase : RowContentBase {
        
        private TableCellShape shapeField;
        
        private TableCellStockImage stockImageField;
        
        private ThumbPlot thumbPlotField;
        
        private XYData xYDataField;
        
        private string[] textField;
        
        private bool wrapTextField;
        
        private string backColourField;
        
        private string foreColourField;
        
        private uint columnWidthField;
        
        private bool columnWidthFieldSpecified;
        
        private Alignment alignmentField;
        
        private bool alignmentFieldSpecified;
        
        private bool boldField;
        
        private bool boldFieldSpecified;
        
        private bool underlineField;
        
        private bool strikethroughField;
        
        private string fontNameField;
        
        private bool mergeLeftField;
        
        private bool mergeLeftFieldSpecified;
        
        private StockImageType stockImageIconField;
        
        private bool stockImageIconFieldSpecified;
        
        private ShapeIconType shapeIconTypeField;
        
        private bool shapeIconTypeFieldSpecified;
        
        private string shapeIconFillColourField;
        
        private string shapeIconLineColourField;
        
        private int shapeIconTopField;
        
        private bool shapeIconTopFieldSpecified;
        
        private int shapeIconLeftField;
        
        private bool shapeIconLeftFieldSpecified;
        
        private int shapeIconHeightField;
        
        private bool shapeIconHeightFieldSpecified;
        
        private int shapeIconWidthField;
        
        private bool shapeIconWidthFieldSpecified;
        
        public TableCellBase() {
            this.wrapTextField = false;
            this.underlineField = false;
            this.strikethroughField = false;
        }
        
        /// <remarks/>
        public TableCellShape Shape {
            get {
                return this.shapeField;
            }
            set {
                this.shapeField = value;
                RaisePropertyChanged("Shape");
            }
        }
        
        /// <remarks/>
        public TableCellStockImage StockImage {
            get {
                return this.stockImageField;
            }
            set {
                this.stockImageField = value;
                RaisePropertyChanged("StockImage");
            }
        }
        
        /// <remarks/>
        public ThumbPlot ThumbPlot {
            get {
                return this.thumbPlotField;
            }
            set {
                this.thumbPlotField = value;
                RaisePropertyChanged("ThumbPlot");
            }
        }
        
        /// <remarks/>
        public XYData XYData {
            get {
                return this.xYDataField;
            }
            set {
                this.xYDataField = value;
                RaisePropertyChanged("XYData");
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
                RaisePropertyChanged("Text");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool WrapText {
            get {
                return this.wrapTextField;
            }
            set {
                this.wrapTextField = value;
                RaisePropertyChanged("WrapText");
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
                RaisePropertyChanged("BackColour");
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
                RaisePropertyChanged("ForeColour");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://www.normerex.com/ReportExcelRender")]
        public uint ColumnWidth {
            get {
                return this.columnWidthField;
            }
            set {
                this.columnWidthField = value;
                RaisePropertyChanged("ColumnWidth");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ColumnWidthSpecified {
            get {
                return this.columnWidthFieldSpecified;
            }
            set {
                this.columnWidthFieldSpecified = value;
                RaisePropertyChanged("ColumnWidthSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public Alignment Alignment {
            get {
                return this.alignmentField;
            }
            set {
                this.alignmentField = value;
                RaisePropertyChanged("Alignment");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AlignmentSpecified {
            get {
                return this.alignmentFieldSpecified;
            }
            set {
                this.alignmentFieldSpecified = value;
                RaisePropertyChanged("AlignmentSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Bold {
            get {
                return this.boldField;
            }
            set {
                this.boldField = value;
                RaisePropertyChanged("Bold");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BoldSpecified {
            get {
                return this.boldFieldSpecified;
            }
            set {
                this.boldFieldSpecified = value;
                RaisePropertyChanged("BoldSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool Underline {
            get {
                return this.underlineField;
            }
            set {
                this.underlineField = value;
                RaisePropertyChanged("Underline");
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
                RaisePropertyChanged("Strikethrough");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FontName {
            get {
                return this.fontNameField;
            }
            set {
                this.fontNameField = value;
                RaisePropertyChanged("FontName");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool MergeLeft {
            get {
                return this.mergeLeftField;
            }
            set {
                this.mergeLeftField = value;
                RaisePropertyChanged("MergeLeft");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MergeLeftSpecified {
            get {
                return this.mergeLeftFieldSpecified;
            }
            set {
                this.mergeLeftFieldSpecified = value;
                RaisePropertyChanged("MergeLeftSpecified");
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
                RaisePropertyChanged("StockImageIcon");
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
                RaisePropertyChanged("StockImageIconSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ShapeIconType ShapeIconType {
            get {
                return this.shapeIconTypeField;
            }
            set {
                this.shapeIconTypeField = value;
                RaisePropertyChanged("ShapeIconType");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShapeIconTypeSpecified {
            get {
                return this.shapeIconTypeFieldSpecified;
            }
            set {
                this.shapeIconTypeFieldSpecified = value;
                RaisePropertyChanged("ShapeIconTypeSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShapeIconFillColour {
            get {
                return this.shapeIconFillColourField;
            }
            set {
                this.shapeIconFillColourField = value;
                RaisePropertyChanged("ShapeIconFillColour");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShapeIconLineColour {
            get {
                return this.shapeIconLineColourField;
            }
            set {
                this.shapeIconLineColourField = value;
                RaisePropertyChanged("ShapeIconLineColour");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ShapeIconTop {
            get {
                return this.shapeIconTopField;
            }
            set {
                this.shapeIconTopField = value;
                RaisePropertyChanged("ShapeIconTop");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShapeIconTopSpecified {
            get {
                return this.shapeIconTopFieldSpecified;
            }
            set {
                this.shapeIconTopFieldSpecified = value;
                RaisePropertyChanged("ShapeIconTopSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ShapeIconLeft {
            get {
                return this.shapeIconLeftField;
            }
            set {
                this.shapeIconLeftField = value;
                RaisePropertyChanged("ShapeIconLeft");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShapeIconLeftSpecified {
            get {
                return this.shapeIconLeftFieldSpecified;
            }
            set {
                this.shapeIconLeftFieldSpecified = value;
                RaisePropertyChanged("ShapeIconLeftSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ShapeIconHeight {
            get {
                return this.shapeIconHeightField;
            }
            set {
                this.shapeIconHeightField = value;
                RaisePropertyChanged("ShapeIconHeight");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShapeIconHeightSpecified {
            get {
                return this.shapeIconHeightFieldSpecified;
            }
            set {
                this.shapeIconHeightFieldSpecified = value;
                RaisePropertyChanged("ShapeIconHeightSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ShapeIconWidth {
            get {
                return this.shapeIconWidthField;
            }
            set {
                this.shapeIconWidthField = value;
                RaisePropertyChanged("ShapeIconWidth");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShapeIconWidthSpecified {
            get {
                return this.shapeIconWidthFieldSpecified;
            }
            set {
                this.shapeIconWidthFieldSpecified = value;
                RaisePropertyChanged("ShapeIconWidthSpecified");
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/ReportSchema")]
    public partial class TableCell : TableCellBase {
        
        private TableCellRep[] repField;
        
        public TableCell() {
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Rep")]
        public TableCellRep[] Rep {
            get {
                return this.repField;
            }
            set {
                this.repField = value;
                RaisePropertyChanged("Rep");
            }
        }
        
        /// <summary>True when the cell holds replicates.</summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RepSpecified {
            get {
                return this.repField != null && this.repField.Length > 0;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/ReportSchema")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TableRowBase))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RowRepeater))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TableRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EvaluableTableRow))]
    public abstract partial class TableContentBase : object, System.ComponentModel.INotifyPropertyChanged {
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/ReportSchema")]
    public partial class RowRepeater : TableContentBase {
        
        private TableContentBase itemField;
        
        private string sequenceField;
        
        private string startField;
        
        private string endField;
        
        private string indexNameField;
        
        public RowRepeater() {
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Repeater", typeof(RowRepeater))]
        [System.Xml.Serialization.XmlElementAttribute("Row", typeof(EvaluableTableRow))]
        public TableContentBase Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
                RaisePropertyChanged("Item");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Sequence {
            get {
                return this.sequenceField;
            }
            set {
                this.sequenceField = value;
                RaisePropertyChanged("Sequence");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Start {
            get {
                return this.startField;
            }
            set {
                this.startField = value;
                RaisePropertyChanged("Start");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string End {
            get {
                return this.endField;
            }
            set {
                this.endField = value;
                RaisePropertyChanged("End");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string IndexName {
            get {
                return this.indexNameField;
            }
            set {
                this.indexNameField = value;
                RaisePropertyChanged("IndexName");
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/ReportSchema")]
    public partial class EvaluableTableRow : TableRowBase {
        
        private RowContentBase[] itemsField;
        
        public EvaluableTableRow() {
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Repeater", typeof(CellRepeater))]
        [System.Xml.Serialization.XmlElementAttribute("Col", typeof(EvaluableTableCell))]
        public RowContentBase[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
                RaisePropertyChanged("Items");
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/ReportSchema")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EvaluableTableRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TableRow))]
    public abstract partial class TableRowBase : TableContentBase {
        
        private string backColourField;
        
        private string foreColourField;
        
        private bool autoFitField;
        
        private double rowHeightField;
        
        private bool rowHeightFieldSpecified;
        
        public TableRowBase() {
            this.autoFitField = false;
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string BackColour {
            get {
                return this.backColourField;
            }
            set {
                this.backColourField = value;
                RaisePropertyChanged("BackColour");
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
                RaisePropertyChanged("ForeColour");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool AutoFit {
            get {
                return this.autoFitField;
            }
            set {
                this.autoFitField = value;
                RaisePropertyChanged("AutoFit");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://www.normerex.com/ReportExcelRender")]
        public double RowHeight {
            get {
                return this.rowHeightField;
            }
            set {
                this.rowHeightField = value;
                RaisePropertyChanged("RowHeight");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RowHeightSpecified {
            get {
                return this.rowHeightFieldSpecified;
            }
            set {
                this.rowHeightFieldSpecified = value;
                RaisePropertyChanged("RowHeightSpecified");
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/ReportSchema")]
    public partial class TableRow : TableRowBase {
        
        private TableCell[] colField;
        
        public TableRow() {
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Col")]
        public TableCell[] Col {
            get {
                return this.colField;
            }
            set {
                this.colField = value;
                RaisePropertyChanged("Col");
            }
        }
    }
}
