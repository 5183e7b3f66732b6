using System.ComponentModel;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BaseReportElementWithId))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TableBase))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GroupTable))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EvaluableTable))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.normerex.com/ReportBaseSchema")]
    public class BaseReportElement : INotifyPropertyChanged
    {
        private string[] textField;

        /// <remarks/>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string[] Text
        {
            get
            {
                return this.textField;
            }
            set
            {
                this.textField = value;
                this.RaisePropertyChanged("Text");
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
