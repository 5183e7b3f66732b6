using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.normerex.com/ReportSchema")]
    public class TableHeader : object, System.ComponentModel.INotifyPropertyChanged
    {
        private TableHeaderCell[] colField;

        private string titleHeaderField;

        private double rowHeightField;

        private bool rowHeightFieldSpecified;

        private bool autoFitRowField;

        private bool autoFitRowFieldSpecified;

        private bool displayHeaderRowField;

        private bool displayHeaderRowFieldSpecified;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Col")]
        public TableHeaderCell[] Col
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

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TitleHeader
        {
            get
            {
                return this.titleHeaderField;
            }
            set
            {
                this.titleHeaderField = value;
                this.RaisePropertyChanged("TitleHeader");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportExcelRender")]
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

        /// <remarks/>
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

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.normerex.com/ReportExcelRender")]
        public bool AutoFitRow
        {
            get
            {
                return this.autoFitRowField;
            }
            set
            {
                this.autoFitRowField = value;
                this.RaisePropertyChanged("AutoFitRow");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AutoFitRowSpecified
        {
            get
            {
                return this.autoFitRowFieldSpecified;
            }
            set
            {
                this.autoFitRowFieldSpecified = value;
                this.RaisePropertyChanged("AutoFitRowSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DisplayHeaderRow
        {
            get
            {
                return this.displayHeaderRowField;
            }
            set
            {
                this.displayHeaderRowField = value;
                this.RaisePropertyChanged("DisplayHeaderRow");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DisplayHeaderRowSpecified
        {
            get
            {
                return this.displayHeaderRowFieldSpecified;
            }
            set
            {
                this.displayHeaderRowFieldSpecified = value;
                this.RaisePropertyChanged("DisplayHeaderRowSpecified");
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
