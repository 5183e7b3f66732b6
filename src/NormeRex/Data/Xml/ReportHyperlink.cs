using System;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.ComponentModel;
using System.Xml;
namespace NormeRex.Data.Xml
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/ReportSchema")]
    public class ReportHyperlink : BaseReportElementWithId
    {
        
        private string linkField;
        
        private string screenTipField;
        
        private bool boldField;
        
        private bool boldFieldSpecified;
        
        private double rowHeightField;
        
        private bool rowHeightFieldSpecified;
        
        private uint mergeColumnsField;
        
        private bool mergeColumnsFieldSpecified;
        
        private bool wrapTextField;
        
        private bool wrapTextFieldSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Link
        {
            get
            {
                return this.linkField;
            }
            set
            {
                this.linkField = value;
                this.RaisePropertyChanged("Link");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ScreenTip
        {
            get
            {
                return this.screenTipField;
            }
            set
            {
                this.screenTipField = value;
                this.RaisePropertyChanged("ScreenTip");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Bold
        {
            get
            {
                return this.boldField;
            }
            set
            {
                this.boldField = value;
                this.RaisePropertyChanged("Bold");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BoldSpecified
        {
            get
            {
                return this.boldFieldSpecified;
            }
            set
            {
                this.boldFieldSpecified = value;
                this.RaisePropertyChanged("BoldSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://www.normerex.com/ReportExcelRender")]
        public double RowHeight
        {
            get
            {
                return this.rowHeightField;
            }
            set
            {
                this.rowHeightField = value;
                this.RaisePropertyChanged("RowHeight");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RowHeightSpecified
        {
            get
            {
                return this.rowHeightFieldSpecified;
            }
            set
            {
                this.rowHeightFieldSpecified = value;
                this.RaisePropertyChanged("RowHeightSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://www.normerex.com/ReportExcelRender")]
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
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://www.normerex.com/ReportExcelRender")]
        public bool WrapText
        {
            get
            {
                return this.wrapTextField;
            }
            set
            {
                this.wrapTextField = value;
                this.RaisePropertyChanged("WrapText");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WrapTextSpecified
        {
            get
            {
                return this.wrapTextFieldSpecified;
            }
            set
            {
                this.wrapTextFieldSpecified = value;
                this.RaisePropertyChanged("WrapTextSpecified");
            }
        }
    }
}
