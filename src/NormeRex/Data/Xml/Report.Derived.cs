namespace NormeRex.Data.Xml
{
    /// <remarks/>
    [System.Xml.Serialization.XmlInclude(typeof(GroupTable))]
    [System.Xml.Serialization.XmlInclude(typeof(EvaluableTable))]
    [System.Xml.Serialization.XmlInclude(typeof(TableBase))]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.8.3928.0")]
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.normerex.com/ReportSchema")]
    public class BaseReportElementWithId : BaseReportElement
    {
        private string idField;

        private ushort rowSpacingBeforeField;

        private bool rowSpacingBeforeFieldSpecified;

        private ushort rowSpacingAfterField;

        private bool rowSpacingAfterFieldSpecified;

        private ushort colSpacingBeforeField;

        private bool colSpacingBeforeFieldSpecified;

        private bool floatField;

        private bool floatFieldSpecified;

        private uint floatSpacingField;

        private bool floatSpacingFieldSpecified;

        private string sheetNameField;

        private BaseReportElementWithIdElementAlignment elementAlignmentField;

        private bool elementAlignmentFieldSpecified;

        private bool htmlFloatField;

        private bool htmlFloatFieldSpecified;

        private uint htmlMarginLeftField;

        private bool htmlMarginLeftFieldSpecified;

        private uint htmlMarginTopField;

        private bool htmlMarginTopFieldSpecified;

        private uint htmlMarginRightField;

        private bool htmlMarginRightFieldSpecified;

        private uint htmlMarginBottomField;

        private bool htmlMarginBottomFieldSpecified;

        private string htmlMarginField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute]
        public string Id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
                this.RaisePropertyChanged("Id");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportExcelRender")]
        public ushort RowSpacingBefore
        {
            get
            {
                return this.rowSpacingBeforeField;
            }
            set
            {
                this.rowSpacingBeforeField = value;
                this.RaisePropertyChanged("RowSpacingBefore");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public bool RowSpacingBeforeSpecified
        {
            get
            {
                return this.rowSpacingBeforeFieldSpecified;
            }
            set
            {
                this.rowSpacingBeforeFieldSpecified = value;
                this.RaisePropertyChanged("RowSpacingBeforeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportExcelRender")]
        public ushort RowSpacingAfter
        {
            get
            {
                return this.rowSpacingAfterField;
            }
            set
            {
                this.rowSpacingAfterField = value;
                this.RaisePropertyChanged("RowSpacingAfter");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public bool RowSpacingAfterSpecified
        {
            get
            {
                return this.rowSpacingAfterFieldSpecified;
            }
            set
            {
                this.rowSpacingAfterFieldSpecified = value;
                this.RaisePropertyChanged("RowSpacingAfterSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportExcelRender")]
        public ushort ColSpacingBefore
        {
            get
            {
                return this.colSpacingBeforeField;
            }
            set
            {
                this.colSpacingBeforeField = value;
                this.RaisePropertyChanged("ColSpacingBefore");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public bool ColSpacingBeforeSpecified
        {
            get
            {
                return this.colSpacingBeforeFieldSpecified;
            }
            set
            {
                this.colSpacingBeforeFieldSpecified = value;
                this.RaisePropertyChanged("ColSpacingBeforeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportExcelRender")]
        public bool Float
        {
            get
            {
                return this.floatField;
            }
            set
            {
                this.floatField = value;
                this.RaisePropertyChanged("Float");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public bool FloatSpecified
        {
            get
            {
                return this.floatFieldSpecified;
            }
            set
            {
                this.floatFieldSpecified = value;
                this.RaisePropertyChanged("FloatSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportExcelRender")]
        public uint FloatSpacing
        {
            get
            {
                return this.floatSpacingField;
            }
            set
            {
                this.floatSpacingField = value;
                this.RaisePropertyChanged("FloatSpacing");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public bool FloatSpacingSpecified
        {
            get
            {
                return this.floatSpacingFieldSpecified;
            }
            set
            {
                this.floatSpacingFieldSpecified = value;
                this.RaisePropertyChanged("FloatSpacingSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportExcelRender")]
        public string SheetName
        {
            get
            {
                return this.sheetNameField;
            }
            set
            {
                this.sheetNameField = value;
                this.RaisePropertyChanged("SheetName");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportExcelRender")]
        public BaseReportElementWithIdElementAlignment ElementAlignment
        {
            get
            {
                return this.elementAlignmentField;
            }
            set
            {
                this.elementAlignmentField = value;
                this.RaisePropertyChanged("ElementAlignment");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public bool ElementAlignmentSpecified
        {
            get
            {
                return this.elementAlignmentFieldSpecified;
            }
            set
            {
                this.elementAlignmentFieldSpecified = value;
                this.RaisePropertyChanged("ElementAlignmentSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportHtmlRender")]
        public bool HtmlFloat
        {
            get
            {
                return this.htmlFloatField;
            }
            set
            {
                this.htmlFloatField = value;
                this.RaisePropertyChanged("HtmlFloat");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public bool HtmlFloatSpecified
        {
            get
            {
                return this.htmlFloatFieldSpecified;
            }
            set
            {
                this.htmlFloatFieldSpecified = value;
                this.RaisePropertyChanged("HtmlFloatSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportHtmlRender")]
        public uint HtmlMarginLeft
        {
            get
            {
                return this.htmlMarginLeftField;
            }
            set
            {
                this.htmlMarginLeftField = value;
                this.RaisePropertyChanged("HtmlMarginLeft");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public bool HtmlMarginLeftSpecified
        {
            get
            {
                return this.htmlMarginLeftFieldSpecified;
            }
            set
            {
                this.htmlMarginLeftFieldSpecified = value;
                this.RaisePropertyChanged("HtmlMarginLeftSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportHtmlRender")]
        public uint HtmlMarginTop
        {
            get
            {
                return this.htmlMarginTopField;
            }
            set
            {
                this.htmlMarginTopField = value;
                this.RaisePropertyChanged("HtmlMarginTop");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public bool HtmlMarginTopSpecified
        {
            get
            {
                return this.htmlMarginTopFieldSpecified;
            }
            set
            {
                this.htmlMarginTopFieldSpecified = value;
                this.RaisePropertyChanged("HtmlMarginTopSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportHtmlRender")]
        public uint HtmlMarginRight
        {
            get
            {
                return this.htmlMarginRightField;
            }
            set
            {
                this.htmlMarginRightField = value;
                this.RaisePropertyChanged("HtmlMarginRight");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public bool HtmlMarginRightSpecified
        {
            get
            {
                return this.htmlMarginRightFieldSpecified;
            }
            set
            {
                this.htmlMarginRightFieldSpecified = value;
                this.RaisePropertyChanged("HtmlMarginRightSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportHtmlRender")]
        public uint HtmlMarginBottom
        {
            get
            {
                return this.htmlMarginBottomField;
            }
            set
            {
                this.htmlMarginBottomField = value;
                this.RaisePropertyChanged("HtmlMarginBottom");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public bool HtmlMarginBottomSpecified
        {
            get
            {
                return this.htmlMarginBottomFieldSpecified;
            }
            set
            {
                this.htmlMarginBottomFieldSpecified = value;
                this.RaisePropertyChanged("HtmlMarginBottomSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportHtmlRender")]
        public string HtmlMargin
        {
            get
            {
                return this.htmlMarginField;
            }
            set
            {
                this.htmlMarginField = value;
                this.RaisePropertyChanged("HtmlMargin");
            }
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlInclude(typeof(GroupTable))]
    [System.Xml.Serialization.XmlInclude(typeof(EvaluableTable))]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.8.3928.0")]
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.normerex.com/ReportSchema")]
    public class TableBase : BaseReportElementWithId
    {
        private RepOrientation repOrientationField;

        private bool repOrientationFieldSpecified;

        private LineStyle groupSeparatorStyleField;

        private bool groupSeparatorStyleFieldSpecified;

        private bool autoFitColumnsField;

        private ThumbAutoScale thumbAutoScaleMaxZField;

        private double thumbScaleMaxZField;

        private bool thumbScaleMaxZFieldSpecified;

        private ThumbAutoScale thumbAutoScaleMinZField;

        private double thumbScaleMinZField;

        private bool thumbScaleMinZFieldSpecified;

        private ThumbAutoScale thumbAutoScaleMaxYField;

        private bool thumbAutoScaleMaxYFieldSpecified;

        private double thumbScaleMaxYField;

        private bool thumbScaleMaxYFieldSpecified;

        private ThumbAutoScale thumbAutoScaleMinYField;

        private bool thumbAutoScaleMinYFieldSpecified;

        private double thumbScaleMinYField;

        private bool thumbScaleMinYFieldSpecified;

        private ThumbAutoScale thumbAutoScaleMaxXField;

        private bool thumbAutoScaleMaxXFieldSpecified;

        private double thumbScaleMaxXField;

        private bool thumbScaleMaxXFieldSpecified;

        private ThumbAutoScale thumbAutoScaleMinXField;

        private bool thumbAutoScaleMinXFieldSpecified;

        private double thumbScaleMinXField;

        private bool thumbScaleMinXFieldSpecified;

        private double thumbPlotHeightField;

        private bool thumbPlotHeightFieldSpecified;

        private double thumbPlotWidthField;

        private bool thumbPlotWidthFieldSpecified;

        private ColourScales colourScalesField;

        private bool colourScalesFieldSpecified;

        private uint colourScalesRowStartField;

        private bool colourScalesRowStartFieldSpecified;

        private uint colourScalesRowEndField;

        private bool colourScalesRowEndFieldSpecified;

        private uint colourScalesColStartField;

        private bool colourScalesColStartFieldSpecified;

        private uint colourScalesColEndField;

        private bool colourScalesColEndFieldSpecified;

        private AutoFitBehavior autoFitField;

        private bool autoFitFieldSpecified;

        private bool displayTableBorderField;

        private bool displayTableBorderFieldSpecified;

        private bool displayTableBorderWordField;

        private bool displayTableBorderWordFieldSpecified;

        private string tableBorderColourField;

        private InsertAs insertAsField;

        private bool insertAsFieldSpecified;

        private ExcelTableStyle tableStyleField;

        private bool tableStyleFieldSpecified;

        private StyleTemplate styleTemplateField;

        private bool styleTemplateFieldSpecified;

        /// <remarks/>
        public TableBase()
        {
            this.autoFitColumnsField = false;
            this.thumbAutoScaleMaxZField = ThumbAutoScale.Table;
            this.thumbAutoScaleMinZField = ThumbAutoScale.Table;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute]
        public RepOrientation RepOrientation
        {
            get
            {
                return this.repOrientationField;
            }
            set
            {
                this.repOrientationField = value;
                this.RaisePropertyChanged("RepOrientation");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public bool RepOrientationSpecified
        {
            get
            {
                return this.repOrientationFieldSpecified;
            }
            set
            {
                this.repOrientationFieldSpecified = value;
                this.RaisePropertyChanged("RepOrientationSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute]
        public LineStyle GroupSeparatorStyle
        {
            get
            {
                return this.groupSeparatorStyleField;
            }
            set
            {
                this.groupSeparatorStyleField = value;
                this.RaisePropertyChanged("GroupSeparatorStyle");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public bool GroupSeparatorStyleSpecified
        {
            get
            {
                return this.groupSeparatorStyleFieldSpecified;
            }
            set
            {
                this.groupSeparatorStyleFieldSpecified = value;
                this.RaisePropertyChanged("GroupSeparatorStyleSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute]
        [System.ComponentModel.DefaultValue(false)]
        public bool AutoFitColumns
        {
            get
            {
                return this.autoFitColumnsField;
            }
            set
            {
                this.autoFitColumnsField = value;
                this.RaisePropertyChanged("AutoFitColumns");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute]
        [System.ComponentModel.DefaultValue(ThumbAutoScale.Table)]
        public ThumbAutoScale ThumbAutoScaleMaxZ
        {
            get
            {
                return this.thumbAutoScaleMaxZField;
            }
            set
            {
                this.thumbAutoScaleMaxZField = value;
                this.RaisePropertyChanged("ThumbAutoScaleMaxZ");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute]
        public double ThumbScaleMaxZ
        {
            get
            {
                return this.thumbScaleMaxZField;
            }
            set
            {
                this.thumbScaleMaxZField = value;
                this.RaisePropertyChanged("ThumbScaleMaxZ");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public bool ThumbScaleMaxZSpecified
        {
            get
            {
                return this.thumbScaleMaxZFieldSpecified;
            }
            set
            {
                this.thumbScaleMaxZFieldSpecified = value;
                this.RaisePropertyChanged("ThumbScaleMaxZSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute]
        [System.ComponentModel.DefaultValue(ThumbAutoScale.Table)]
        public ThumbAutoScale ThumbAutoScaleMinZ
        {
            get
            {
                return this.thumbAutoScaleMinZField;
            }
            set
            {
                this.thumbAutoScaleMinZField = value;
                this.RaisePropertyChanged("ThumbAutoScaleMinZ");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute]
        public double ThumbScaleMinZ
        {
            get
            {
                return this.thumbScaleMinZField;
            }
            set
            {
                this.thumbScaleMinZField = value;
                this.RaisePropertyChanged("ThumbScaleMinZ");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public bool ThumbScaleMinZSpecified
        {
            get
            {
                return this.thumbScaleMinZFieldSpecified;
            }
            set
            {
                this.thumbScaleMinZFieldSpecified = value;
                this.RaisePropertyChanged("ThumbScaleMinZSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute]
        public ThumbAutoScale ThumbAutoScaleMaxY
        {
            get
            {
                return this.thumbAutoScaleMaxYField;
            }
            set
            {
                this.thumbAutoScaleMaxYField = value;
                this.RaisePropertyChanged("ThumbAutoScaleMaxY");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public bool ThumbAutoScaleMaxYSpecified
        {
            get
            {
                return this.thumbAutoScaleMaxYFieldSpecified;
            }
            set
            {
                this.thumbAutoScaleMaxYFieldSpecified = value;
                this.RaisePropertyChanged("ThumbAutoScaleMaxYSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute]
        public double ThumbScaleMaxY
        {
            get
            {
                return this.thumbScaleMaxYField;
            }
            set
            {
                this.thumbScaleMaxYField = value;
                this.RaisePropertyChanged("ThumbScaleMaxY");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public bool ThumbScaleMaxYSpecified
        {
            get
            {
                return this.thumbScaleMaxYFieldSpecified;
            }
            set
            {
                this.thumbScaleMaxYFieldSpecified = value;
                this.RaisePropertyChanged("ThumbScaleMaxYSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute]
        public ThumbAutoScale ThumbAutoScaleMinY
        {
            get
            {
                return this.thumbAutoScaleMinYField;
            }
            set
            {
                this.thumbAutoScaleMinYField = value;
                this.RaisePropertyChanged("ThumbAutoScaleMinY");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public bool ThumbAutoScaleMinYSpecified
        {
            get
            {
                return this.thumbAutoScaleMinYFieldSpecified;
            }
            set
            {
                this.thumbAutoScaleMinYFieldSpecified = value;
                this.RaisePropertyChanged("ThumbAutoScaleMinYSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute]
        public double ThumbScaleMinY
        {
            get
            {
                return this.thumbScaleMinYField;
            }
            set
            {
                this.thumbScaleMinYField = value;
                this.RaisePropertyChanged("ThumbScaleMinY");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public bool ThumbScaleMinYSpecified
        {
            get
            {
                return this.thumbScaleMinYFieldSpecified;
            }
            set
            {
                this.thumbScaleMinYFieldSpecified = value;
                this.RaisePropertyChanged("ThumbScaleMinYSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute]
        public ThumbAutoScale ThumbAutoScaleMaxX
        {
            get
            {
                return this.thumbAutoScaleMaxXField;
            }
            set
            {
                this.thumbAutoScaleMaxXField = value;
                this.RaisePropertyChanged("ThumbAutoScaleMaxX");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public bool ThumbAutoScaleMaxXSpecified
        {
            get
            {
                return this.thumbAutoScaleMaxXFieldSpecified;
            }
            set
            {
                this.thumbAutoScaleMaxXFieldSpecified = value;
                this.RaisePropertyChanged("ThumbAutoScaleMaxXSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute]
        public double ThumbScaleMaxX
        {
            get
            {
                return this.thumbScaleMaxXField;
            }
            set
            {
                this.thumbScaleMaxXField = value;
                this.RaisePropertyChanged("ThumbScaleMaxX");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public bool ThumbScaleMaxXSpecified
        {
            get
            {
                return this.thumbScaleMaxXFieldSpecified;
            }
            set
            {
                this.thumbScaleMaxXFieldSpecified = value;
                this.RaisePropertyChanged("ThumbScaleMaxXSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute]
        public ThumbAutoScale ThumbAutoScaleMinX
        {
            get
            {
                return this.thumbAutoScaleMinXField;
            }
            set
            {
                this.thumbAutoScaleMinXField = value;
                this.RaisePropertyChanged("ThumbAutoScaleMinX");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public bool ThumbAutoScaleMinXSpecified
        {
            get
            {
                return this.thumbAutoScaleMinXFieldSpecified;
            }
            set
            {
                this.thumbAutoScaleMinXFieldSpecified = value;
                this.RaisePropertyChanged("ThumbAutoScaleMinXSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute]
        public double ThumbScaleMinX
        {
            get
            {
                return this.thumbScaleMinXField;
            }
            set
            {
                this.thumbScaleMinXField = value;
                this.RaisePropertyChanged("ThumbScaleMinX");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public bool ThumbScaleMinXSpecified
        {
            get
            {
                return this.thumbScaleMinXFieldSpecified;
            }
            set
            {
                this.thumbScaleMinXFieldSpecified = value;
                this.RaisePropertyChanged("ThumbScaleMinXSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute]
        public double ThumbPlotHeight
        {
            get
            {
                return this.thumbPlotHeightField;
            }
            set
            {
                this.thumbPlotHeightField = value;
                this.RaisePropertyChanged("ThumbPlotHeight");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public bool ThumbPlotHeightSpecified
        {
            get
            {
                return this.thumbPlotHeightFieldSpecified;
            }
            set
            {
                this.thumbPlotHeightFieldSpecified = value;
                this.RaisePropertyChanged("ThumbPlotHeightSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute]
        public double ThumbPlotWidth
        {
            get
            {
                return this.thumbPlotWidthField;
            }
            set
            {
                this.thumbPlotWidthField = value;
                this.RaisePropertyChanged("ThumbPlotWidth");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public bool ThumbPlotWidthSpecified
        {
            get
            {
                return this.thumbPlotWidthFieldSpecified;
            }
            set
            {
                this.thumbPlotWidthFieldSpecified = value;
                this.RaisePropertyChanged("ThumbPlotWidthSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportExcelRender")]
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
        [System.Xml.Serialization.XmlIgnore]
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
        [System.Xml.Serialization.XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportExcelRender")]
        public uint ColourScalesRowStart
        {
            get
            {
                return this.colourScalesRowStartField;
            }
            set
            {
                this.colourScalesRowStartField = value;
                this.RaisePropertyChanged("ColourScalesRowStart");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public bool ColourScalesRowStartSpecified
        {
            get
            {
                return this.colourScalesRowStartFieldSpecified;
            }
            set
            {
                this.colourScalesRowStartFieldSpecified = value;
                this.RaisePropertyChanged("ColourScalesRowStartSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportExcelRender")]
        public uint ColourScalesRowEnd
        {
            get
            {
                return this.colourScalesRowEndField;
            }
            set
            {
                this.colourScalesRowEndField = value;
                this.RaisePropertyChanged("ColourScalesRowEnd");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public bool ColourScalesRowEndSpecified
        {
            get
            {
                return this.colourScalesRowEndFieldSpecified;
            }
            set
            {
                this.colourScalesRowEndFieldSpecified = value;
                this.RaisePropertyChanged("ColourScalesRowEndSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportExcelRender")]
        public uint ColourScalesColStart
        {
            get
            {
                return this.colourScalesColStartField;
            }
            set
            {
                this.colourScalesColStartField = value;
                this.RaisePropertyChanged("ColourScalesColStart");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public bool ColourScalesColStartSpecified
        {
            get
            {
                return this.colourScalesColStartFieldSpecified;
            }
            set
            {
                this.colourScalesColStartFieldSpecified = value;
                this.RaisePropertyChanged("ColourScalesColStartSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportExcelRender")]
        public uint ColourScalesColEnd
        {
            get
            {
                return this.colourScalesColEndField;
            }
            set
            {
                this.colourScalesColEndField = value;
                this.RaisePropertyChanged("ColourScalesColEnd");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public bool ColourScalesColEndSpecified
        {
            get
            {
                return this.colourScalesColEndFieldSpecified;
            }
            set
            {
                this.colourScalesColEndFieldSpecified = value;
                this.RaisePropertyChanged("ColourScalesColEndSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportWordRender")]
        public AutoFitBehavior AutoFit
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
        [System.Xml.Serialization.XmlIgnore]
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
        [System.Xml.Serialization.XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportExcelRender")]
        public bool DisplayTableBorder
        {
            get
            {
                return this.displayTableBorderField;
            }
            set
            {
                this.displayTableBorderField = value;
                this.RaisePropertyChanged("DisplayTableBorder");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public bool DisplayTableBorderSpecified
        {
            get
            {
                return this.displayTableBorderFieldSpecified;
            }
            set
            {
                this.displayTableBorderFieldSpecified = value;
                this.RaisePropertyChanged("DisplayTableBorderSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportWordRender")]
        public bool DisplayTableBorderWord
        {
            get
            {
                return this.displayTableBorderWordField;
            }
            set
            {
                this.displayTableBorderWordField = value;
                this.RaisePropertyChanged("DisplayTableBorderWord");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public bool DisplayTableBorderWordSpecified
        {
            get
            {
                return this.displayTableBorderWordFieldSpecified;
            }
            set
            {
                this.displayTableBorderWordFieldSpecified = value;
                this.RaisePropertyChanged("DisplayTableBorderWordSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportExcelRender")]
        public string TableBorderColour
        {
            get
            {
                return this.tableBorderColourField;
            }
            set
            {
                this.tableBorderColourField = value;
                this.RaisePropertyChanged("TableBorderColour");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportExcelRender")]
        public InsertAs InsertAs
        {
            get
            {
                return this.insertAsField;
            }
            set
            {
                this.insertAsField = value;
                this.RaisePropertyChanged("InsertAs");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public bool InsertAsSpecified
        {
            get
            {
                return this.insertAsFieldSpecified;
            }
            set
            {
                this.insertAsFieldSpecified = value;
                this.RaisePropertyChanged("InsertAsSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportExcelRender")]
        public ExcelTableStyle TableStyle
        {
            get
            {
                return this.tableStyleField;
            }
            set
            {
                this.tableStyleField = value;
                this.RaisePropertyChanged("TableStyle");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public bool TableStyleSpecified
        {
            get
            {
                return this.tableStyleFieldSpecified;
            }
            set
            {
                this.tableStyleFieldSpecified = value;
                this.RaisePropertyChanged("TableStyleSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportHtmlRender")]
        public StyleTemplate StyleTemplate
        {
            get
            {
                return this.styleTemplateField;
            }
            set
            {
                this.styleTemplateField = value;
                this.RaisePropertyChanged("StyleTemplate");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public bool StyleTemplateSpecified
        {
            get
            {
                return this.styleTemplateFieldSpecified;
            }
            set
            {
                this.styleTemplateFieldSpecified = value;
                this.RaisePropertyChanged("StyleTemplateSpecified");
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.8.3928.0")]
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.normerex.com/ReportSchema")]
    public class EvaluableTable : TableBase
    {
        private TableHeader headerField;

        private TableContentBase[] itemsField;

        private TableRepSettingsRep[] repSettingsField;

        /// <remarks/>
        public TableHeader Header
        {
            get
            {
                return this.headerField;
            }
            set
            {
                this.headerField = value;
                this.RaisePropertyChanged("Header");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElement("Row", typeof(EvaluableTableRow))]
        [System.Xml.Serialization.XmlElement("Repeater", typeof(RowRepeater))]
        public TableContentBase[] Items
        {
            get
            {
                return this.itemsField;
            }
            set
            {
                this.itemsField = value;
                this.RaisePropertyChanged("Items");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItem("Rep", IsNullable = false)]
        public TableRepSettingsRep[] RepSettings
        {
            get
            {
                return this.repSettingsField;
            }
            set
            {
                this.repSettingsField = value;
                this.RaisePropertyChanged("RepSettings");
            }
        }
    }
}
