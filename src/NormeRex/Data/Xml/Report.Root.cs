namespace NormeRex.Data.Xml {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/ReportSchema")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.normerex.com/ReportSchema", IsNullable=false)]
    public class Report : object, System.ComponentModel.INotifyPropertyChanged {
        
        private BaseReportElement[] itemsField;
        
        private string wordTemplateRemoveReferencesField;
        
        public Report() {
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Chart", typeof(ReportChart))]
        [System.Xml.Serialization.XmlElementAttribute("Comment", typeof(ReportComment))]
        [System.Xml.Serialization.XmlElementAttribute("Equation", typeof(ReportEquation))]
        [System.Xml.Serialization.XmlElementAttribute("EvaluableTable", typeof(EvaluableTable))]
        [System.Xml.Serialization.XmlElementAttribute("Footer", typeof(ReportFooter))]
        [System.Xml.Serialization.XmlElementAttribute("GroupTable", typeof(GroupTable))]
        [System.Xml.Serialization.XmlElementAttribute("Header", typeof(ReportHeader))]
        [System.Xml.Serialization.XmlElementAttribute("Hyperlink", typeof(ReportHyperlink))]
        [System.Xml.Serialization.XmlElementAttribute("Image", typeof(ReportImage))]
        [System.Xml.Serialization.XmlElementAttribute("PageBreak", typeof(PageBreak), Namespace="http://www.normerex.com/ReportWordRender")]
        [System.Xml.Serialization.XmlElementAttribute("Text", typeof(ReportText))]
        [System.Xml.Serialization.XmlElementAttribute("Cells", typeof(Cells), Namespace="http://www.normerex.com/ReportExcelRender")]
        [System.Xml.Serialization.XmlElementAttribute("ExcelPageBreak", typeof(ExcelPageBreak), Namespace="http://www.normerex.com/ReportExcelRender")]
        [System.Xml.Serialization.XmlElementAttribute("HtmlPage", typeof(HtmlPage), Namespace="http://www.normerex.com/ReportHtmlRender")]
        public BaseReportElement[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
                this.RaisePropertyChanged("Items");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://www.normerex.com/ReportWordRender")]
        public string WordTemplateRemoveReferences {
            get {
                return this.wordTemplateRemoveReferencesField;
            }
            set {
                this.wordTemplateRemoveReferencesField = value;
                this.RaisePropertyChanged("WordTemplateRemoveReferences");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ReportPageSize PageSize { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PageSizeSpecified { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ReportPageOrientation PageOrientation { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PageOrientationSpecified { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PageSizePerSheet { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PageOrientationPerSheet { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool AllColumnsInOnePagePerSheet { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AllColumnsInOnePagePerSheetSpecified { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public SheetPrintScaling SheetPrintScaling { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SheetPrintScalingSpecified { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SheetOrdering { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public Protect Protect { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ProtectSpecified { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ProtectionPassword { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ReportProtectWord ProtectWord { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ProtectWordSpecified { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string WordProtectionPassword { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string WordTemplate { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool WordTemplateRemoveUnusedReferences { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SlidesTemplate { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ModifyPassword { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ShapeLock { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShapeLockSpecified { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FontName { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double FontSize { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FontSizeSpecified { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string WatermarkText { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool WatermarkOutline { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double WatermarkTransparency { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WatermarkTransparencySpecified { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double WatermarkOutlineTransparency { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WatermarkOutlineTransparencySpecified { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string WatermarkFontName { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WordTemplateRemoveUnusedReferencesSpecified { get; set; }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
