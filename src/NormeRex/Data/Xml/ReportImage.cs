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
    public class ReportImage : BaseReportElementWithId
    {
        
        private string sourceField;
        
        private string sourceBitmapField;
        
        private string sourceVectorField;
        
        private string manifestResourceStreamField;
        
        private bool lockField;
        
        private bool lockFieldSpecified;
        
        private string linkField;
        
        private int rowField;
        
        private bool rowFieldSpecified;
        
        private int colField;
        
        private bool colFieldSpecified;
        
        private bool fitToPageWidthField;
        
        private bool fitToPageWidthFieldSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Source
        {
            get
            {
                return this.sourceField;
            }
            set
            {
                this.sourceField = value;
                this.RaisePropertyChanged("Source");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SourceBitmap
        {
            get
            {
                return this.sourceBitmapField;
            }
            set
            {
                this.sourceBitmapField = value;
                this.RaisePropertyChanged("SourceBitmap");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SourceVector
        {
            get
            {
                return this.sourceVectorField;
            }
            set
            {
                this.sourceVectorField = value;
                this.RaisePropertyChanged("SourceVector");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ManifestResourceStream
        {
            get
            {
                return this.manifestResourceStreamField;
            }
            set
            {
                this.manifestResourceStreamField = value;
                this.RaisePropertyChanged("ManifestResourceStream");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Lock
        {
            get
            {
                return this.lockField;
            }
            set
            {
                this.lockField = value;
                this.RaisePropertyChanged("Lock");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LockSpecified
        {
            get
            {
                return this.lockFieldSpecified;
            }
            set
            {
                this.lockFieldSpecified = value;
                this.RaisePropertyChanged("LockSpecified");
            }
        }
        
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
        public int Row
        {
            get
            {
                return this.rowField;
            }
            set
            {
                this.rowField = value;
                this.RaisePropertyChanged("Row");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RowSpecified
        {
            get
            {
                return this.rowFieldSpecified;
            }
            set
            {
                this.rowFieldSpecified = value;
                this.RaisePropertyChanged("RowSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Col
        {
            get
            {
                return this.colField;
            }
            set
            {
                this.colField = value;
                this.RaisePropertyChanged("Col");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ColSpecified
        {
            get
            {
                return this.colFieldSpecified;
            }
            set
            {
                this.colFieldSpecified = value;
                this.RaisePropertyChanged("ColSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://www.normerex.com/ReportExcelRender")]
        public bool FitToPageWidth
        {
            get
            {
                return this.fitToPageWidthField;
            }
            set
            {
                this.fitToPageWidthField = value;
                this.RaisePropertyChanged("FitToPageWidth");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FitToPageWidthSpecified
        {
            get
            {
                return this.fitToPageWidthFieldSpecified;
            }
            set
            {
                this.fitToPageWidthFieldSpecified = value;
                this.RaisePropertyChanged("FitToPageWidthSpecified");
            }
        }
    }
}
