namespace NormeRex.Data.Xml
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.normerex.com/ReportSchema")]
    public class TableHeaderCell : object, System.ComponentModel.INotifyPropertyChanged
    {
        private uint columnWidthField;

        private bool columnWidthFieldSpecified;

        private uint columnWidthExcelField;

        private bool columnWidthExcelFieldSpecified;

        private uint columnWidthWordField;

        private bool columnWidthWordFieldSpecified;

        private bool autoFitField;

        private bool autoFitFieldSpecified;

        private bool autoFitExcelField;

        private bool autoFitExcelFieldSpecified;

        private bool autoFitSlidesField;

        private bool autoFitSlidesFieldSpecified;

        private uint mergeColumnsField;

        private bool mergeColumnsFieldSpecified;

        private bool rotate90Field;

        private bool rotate90FieldSpecified;

        private bool borderRightField;

        private bool borderRightFieldSpecified;

        private bool borderLeftField;

        private bool borderLeftFieldSpecified;

        private Alignment alignmentHeaderField;

        private bool alignmentHeaderFieldSpecified;

        private Alignment alignmentBodyField;

        private bool alignmentBodyFieldSpecified;

        private bool formatAsTextField;

        private bool formatAsTextFieldSpecified;

        private bool formatAsTextAllField;

        private bool formatAsTextAllFieldSpecified;

        private ColourScales colourScalesField;

        private bool colourScalesFieldSpecified;

        private ConditionalFormatting conditionalFormattingField;

        private bool conditionalFormattingFieldSpecified;

        private string conditionalFormattingDataBarMinField;

        private string conditionalFormattingDataBarMaxField;

        private ConditionalFormattingDataBarFill conditionalFormattingDataBarFillField;

        private bool conditionalFormattingDataBarFillFieldSpecified;

        private string conditionalFormattingDataBarFillColourField;

        private ConditionalFormattingDataBarBorder conditionalFormattingDataBarBorderField;

        private bool conditionalFormattingDataBarBorderFieldSpecified;

        private string conditionalFormattingDataBarBorderColourField;

        private string valueField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportExcelRender")]
        public uint ColumnWidth
        {
            get
            {
                return this.columnWidthField;
            }
            set
            {
                this.columnWidthField = value;
                this.RaisePropertyChanged("ColumnWidth");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ColumnWidthSpecified
        {
            get
            {
                return this.columnWidthFieldSpecified;
            }
            set
            {
                this.columnWidthFieldSpecified = value;
                this.RaisePropertyChanged("ColumnWidthSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportExcelRender")]
        public uint ColumnWidthExcel
        {
            get
            {
                return this.columnWidthExcelField;
            }
            set
            {
                this.columnWidthExcelField = value;
                this.RaisePropertyChanged("ColumnWidthExcel");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ColumnWidthExcelSpecified
        {
            get
            {
                return this.columnWidthExcelFieldSpecified;
            }
            set
            {
                this.columnWidthExcelFieldSpecified = value;
                this.RaisePropertyChanged("ColumnWidthExcelSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportWordRender")]
        public uint ColumnWidthWord
        {
            get
            {
                return this.columnWidthWordField;
            }
            set
            {
                this.columnWidthWordField = value;
                this.RaisePropertyChanged("ColumnWidthWord");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ColumnWidthWordSpecified
        {
            get
            {
                return this.columnWidthWordFieldSpecified;
            }
            set
            {
                this.columnWidthWordFieldSpecified = value;
                this.RaisePropertyChanged("ColumnWidthWordSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportExcelRender")]
        public bool AutoFit
        {
            get
            {
                return this.autoFitField;
            }
            set
            {
                this.autoFitField = value;
                this.RaisePropertyChanged("AutoFit");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AutoFitSpecified
        {
            get
            {
                return this.autoFitFieldSpecified;
            }
            set
            {
                this.autoFitFieldSpecified = value;
                this.RaisePropertyChanged("AutoFitSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportExcelRender")]
        public bool AutoFitExcel
        {
            get
            {
                return this.autoFitExcelField;
            }
            set
            {
                this.autoFitExcelField = value;
                this.RaisePropertyChanged("AutoFitExcel");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AutoFitExcelSpecified
        {
            get
            {
                return this.autoFitExcelFieldSpecified;
            }
            set
            {
                this.autoFitExcelFieldSpecified = value;
                this.RaisePropertyChanged("AutoFitExcelSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportSlidesRender")]
        public bool AutoFitSlides
        {
            get
            {
                return this.autoFitSlidesField;
            }
            set
            {
                this.autoFitSlidesField = value;
                this.RaisePropertyChanged("AutoFitSlides");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AutoFitSlidesSpecified
        {
            get
            {
                return this.autoFitSlidesFieldSpecified;
            }
            set
            {
                this.autoFitSlidesFieldSpecified = value;
                this.RaisePropertyChanged("AutoFitSlidesSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportExcelRender")]
        public uint MergeColumns
        {
            get
            {
                return this.mergeColumnsField;
            }
            set
            {
                this.mergeColumnsField = value;
                this.RaisePropertyChanged("MergeColumns");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MergeColumnsSpecified
        {
            get
            {
                return this.mergeColumnsFieldSpecified;
            }
            set
            {
                this.mergeColumnsFieldSpecified = value;
                this.RaisePropertyChanged("MergeColumnsSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportExcelRender")]
        public bool Rotate90
        {
            get
            {
                return this.rotate90Field;
            }
            set
            {
                this.rotate90Field = value;
                this.RaisePropertyChanged("Rotate90");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Rotate90Specified
        {
            get
            {
                return this.rotate90FieldSpecified;
            }
            set
            {
                this.rotate90FieldSpecified = value;
                this.RaisePropertyChanged("Rotate90Specified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool BorderRight
        {
            get
            {
                return this.borderRightField;
            }
            set
            {
                this.borderRightField = value;
                this.RaisePropertyChanged("BorderRight");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BorderRightSpecified
        {
            get
            {
                return this.borderRightFieldSpecified;
            }
            set
            {
                this.borderRightFieldSpecified = value;
                this.RaisePropertyChanged("BorderRightSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool BorderLeft
        {
            get
            {
                return this.borderLeftField;
            }
            set
            {
                this.borderLeftField = value;
                this.RaisePropertyChanged("BorderLeft");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BorderLeftSpecified
        {
            get
            {
                return this.borderLeftFieldSpecified;
            }
            set
            {
                this.borderLeftFieldSpecified = value;
                this.RaisePropertyChanged("BorderLeftSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public Alignment AlignmentHeader
        {
            get
            {
                return this.alignmentHeaderField;
            }
            set
            {
                this.alignmentHeaderField = value;
                this.RaisePropertyChanged("AlignmentHeader");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AlignmentHeaderSpecified
        {
            get
            {
                return this.alignmentHeaderFieldSpecified;
            }
            set
            {
                this.alignmentHeaderFieldSpecified = value;
                this.RaisePropertyChanged("AlignmentHeaderSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public Alignment AlignmentBody
        {
            get
            {
                return this.alignmentBodyField;
            }
            set
            {
                this.alignmentBodyField = value;
                this.RaisePropertyChanged("AlignmentBody");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AlignmentBodySpecified
        {
            get
            {
                return this.alignmentBodyFieldSpecified;
            }
            set
            {
                this.alignmentBodyFieldSpecified = value;
                this.RaisePropertyChanged("AlignmentBodySpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportExcelRender")]
        public bool FormatAsText
        {
            get
            {
                return this.formatAsTextField;
            }
            set
            {
                this.formatAsTextField = value;
                this.RaisePropertyChanged("FormatAsText");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FormatAsTextSpecified
        {
            get
            {
                return this.formatAsTextFieldSpecified;
            }
            set
            {
                this.formatAsTextFieldSpecified = value;
                this.RaisePropertyChanged("FormatAsTextSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool FormatAsTextAll
        {
            get
            {
                return this.formatAsTextAllField;
            }
            set
            {
                this.formatAsTextAllField = value;
                this.RaisePropertyChanged("FormatAsTextAll");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FormatAsTextAllSpecified
        {
            get
            {
                return this.formatAsTextAllFieldSpecified;
            }
            set
            {
                this.formatAsTextAllFieldSpecified = value;
                this.RaisePropertyChanged("FormatAsTextAllSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportExcelRender")]
        public ColourScales ColourScales
        {
            get
            {
                return this.colourScalesField;
            }
            set
            {
                this.colourScalesField = value;
                this.RaisePropertyChanged("ColourScales");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ColourScalesSpecified
        {
            get
            {
                return this.colourScalesFieldSpecified;
            }
            set
            {
                this.colourScalesFieldSpecified = value;
                this.RaisePropertyChanged("ColourScalesSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportExcelRender")]
        public ConditionalFormatting ConditionalFormatting
        {
            get
            {
                return this.conditionalFormattingField;
            }
            set
            {
                this.conditionalFormattingField = value;
                this.RaisePropertyChanged("ConditionalFormatting");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ConditionalFormattingSpecified
        {
            get
            {
                return this.conditionalFormattingFieldSpecified;
            }
            set
            {
                this.conditionalFormattingFieldSpecified = value;
                this.RaisePropertyChanged("ConditionalFormattingSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportExcelRender")]
        public string ConditionalFormattingDataBarMin
        {
            get
            {
                return this.conditionalFormattingDataBarMinField;
            }
            set
            {
                this.conditionalFormattingDataBarMinField = value;
                this.RaisePropertyChanged("ConditionalFormattingDataBarMin");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportExcelRender")]
        public string ConditionalFormattingDataBarMax
        {
            get
            {
                return this.conditionalFormattingDataBarMaxField;
            }
            set
            {
                this.conditionalFormattingDataBarMaxField = value;
                this.RaisePropertyChanged("ConditionalFormattingDataBarMax");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportExcelRender")]
        public ConditionalFormattingDataBarFill ConditionalFormattingDataBarFill
        {
            get
            {
                return this.conditionalFormattingDataBarFillField;
            }
            set
            {
                this.conditionalFormattingDataBarFillField = value;
                this.RaisePropertyChanged("ConditionalFormattingDataBarFill");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ConditionalFormattingDataBarFillSpecified
        {
            get
            {
                return this.conditionalFormattingDataBarFillFieldSpecified;
            }
            set
            {
                this.conditionalFormattingDataBarFillFieldSpecified = value;
                this.RaisePropertyChanged("ConditionalFormattingDataBarFillSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportExcelRender")]
        public string ConditionalFormattingDataBarFillColour
        {
            get
            {
                return this.conditionalFormattingDataBarFillColourField;
            }
            set
            {
                this.conditionalFormattingDataBarFillColourField = value;
                this.RaisePropertyChanged("ConditionalFormattingDataBarFillColour");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportExcelRender")]
        public ConditionalFormattingDataBarBorder ConditionalFormattingDataBarBorder
        {
            get
            {
                return this.conditionalFormattingDataBarBorderField;
            }
            set
            {
                this.conditionalFormattingDataBarBorderField = value;
                this.RaisePropertyChanged("ConditionalFormattingDataBarBorder");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ConditionalFormattingDataBarBorderSpecified
        {
            get
            {
                return this.conditionalFormattingDataBarBorderFieldSpecified;
            }
            set
            {
                this.conditionalFormattingDataBarBorderFieldSpecified = value;
                this.RaisePropertyChanged("ConditionalFormattingDataBarBorderSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportExcelRender")]
        public string ConditionalFormattingDataBarBorderColour
        {
            get
            {
                return this.conditionalFormattingDataBarBorderColourField;
            }
            set
            {
                this.conditionalFormattingDataBarBorderColourField = value;
                this.RaisePropertyChanged("ConditionalFormattingDataBarBorderColour");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
                this.RaisePropertyChanged("Value");
            }
        }

        /// <remarks/>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <remarks/>
        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
