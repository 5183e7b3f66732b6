using System;

namespace NormeRex.Data.Xml
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/ReportSchema", AnonymousType=true)]
    public class ReportText : BaseReportElementWithId {
        
        private bool boldField;
        
        private bool boldFieldSpecified;
        
        private bool italicsField;
        
        private bool italicsFieldSpecified;
        
        private string colourField;
        
        private double rowHeightField;
        
        private bool rowHeightFieldSpecified;
        
        private uint mergeColumnsField;
        
        private bool mergeColumnsFieldSpecified;
        
        private bool wrapTextField;
        
        private bool wrapTextFieldSpecified;
        
        private ReportTextStyle styleField;
        
        private bool styleFieldSpecified;
        
        private bool mergeColumnsForSingleLineField;
        
        private bool mergeColumnsForSingleLineFieldSpecified;
        
        private ReportTextAlignment alignmentField;
        
        private bool alignmentFieldSpecified;
        
        private IconPosition iconPositionField;
        
        private bool iconPositionFieldSpecified;

        private string linkField;

        private string linkDisplayTextField;

        public ReportText() {}
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Bold {
            get {
                return this.boldField;
            }
            set {
                this.boldField = value;
                this.RaisePropertyChanged("Bold");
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
                this.RaisePropertyChanged("BoldSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Italics {
            get {
                return this.italicsField;
            }
            set {
                this.italicsField = value;
                this.RaisePropertyChanged("Italics");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ItalicsSpecified {
            get {
                return this.italicsFieldSpecified;
            }
            set {
                this.italicsFieldSpecified = value;
                this.RaisePropertyChanged("ItalicsSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Colour {
            get {
                return this.colourField;
            }
            set {
                this.colourField = value;
                this.RaisePropertyChanged("Colour");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Namespace="http://www.normerex.com/ReportExcelRender", Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public double RowHeight {
            get {
                return this.rowHeightField;
            }
            set {
                this.rowHeightField = value;
                this.RaisePropertyChanged("RowHeight");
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
                this.RaisePropertyChanged("RowHeightSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Namespace="http://www.normerex.com/ReportExcelRender", Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public uint MergeColumns {
            get {
                return this.mergeColumnsField;
            }
            set {
                this.mergeColumnsField = value;
                this.RaisePropertyChanged("MergeColumns");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MergeColumnsSpecified {
            get {
                return this.mergeColumnsFieldSpecified;
            }
            set {
                this.mergeColumnsFieldSpecified = value;
                this.RaisePropertyChanged("MergeColumnsSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Namespace="http://www.normerex.com/ReportExcelRender", Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public bool WrapText {
            get {
                return this.wrapTextField;
            }
            set {
                this.wrapTextField = value;
                this.RaisePropertyChanged("WrapText");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WrapTextSpecified {
            get {
                return this.wrapTextFieldSpecified;
            }
            set {
                this.wrapTextFieldSpecified = value;
                this.RaisePropertyChanged("WrapTextSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ReportTextStyle Style {
            get {
                return this.styleField;
            }
            set {
                this.styleField = value;
                this.RaisePropertyChanged("Style");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StyleSpecified {
            get {
                return this.styleFieldSpecified;
            }
            set {
                this.styleFieldSpecified = value;
                this.RaisePropertyChanged("StyleSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Namespace="http://www.normerex.com/ReportExcelRender", Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public bool MergeColumnsForSingleLine {
            get {
                return this.mergeColumnsForSingleLineField;
            }
            set {
                this.mergeColumnsForSingleLineField = value;
                this.RaisePropertyChanged("MergeColumnsForSingleLine");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MergeColumnsForSingleLineSpecified {
            get {
                return this.mergeColumnsForSingleLineFieldSpecified;
            }
            set {
                this.mergeColumnsForSingleLineFieldSpecified = value;
                this.RaisePropertyChanged("MergeColumnsForSingleLineSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ReportTextAlignment Alignment {
            get {
                return this.alignmentField;
            }
            set {
                this.alignmentField = value;
                this.RaisePropertyChanged("Alignment");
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
                this.RaisePropertyChanged("AlignmentSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public IconPosition IconPosition {
            get {
                return this.iconPositionField;
            }
            set {
                this.iconPositionField = value;
                this.RaisePropertyChanged("IconPosition");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IconPositionSpecified {
            get {
                return this.iconPositionFieldSpecified;
            }
            set {
                this.iconPositionFieldSpecified = value;
                this.RaisePropertyChanged("IconPositionSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Link {
            get {
                return this.linkField;
            }
            set {
                this.linkField = value;
                this.RaisePropertyChanged("Link");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string LinkDisplayText {
            get {
                return this.linkDisplayTextField;
            }
            set {
                this.linkDisplayTextField = value;
                this.RaisePropertyChanged("LinkDisplayText");
            }
        }
    }
}
