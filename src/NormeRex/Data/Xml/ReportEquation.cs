using System.Diagnostics;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.ComponentModel;
using System.Xml;
using System.CodeDom.Compiler;
namespace NormeRex.Data.Xml
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/ReportSchema")]
    public class ReportEquation : BaseReportElementWithId
    {
        
        private System.Xml.XmlElement anyField;
        
        private uint htmlBitmapResolutionField;
        
        private bool htmlBitmapResolutionFieldSpecified;
        
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement Any
        {
            get
            {
                return this.anyField;
            }
            set
            {
                this.anyField = value;
                this.RaisePropertyChanged("Any");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://www.normerex.com/ReportHtmlRender")]
        public uint HtmlBitmapResolution
        {
            get
            {
                return this.htmlBitmapResolutionField;
            }
            set
            {
                this.htmlBitmapResolutionField = value;
                this.RaisePropertyChanged("HtmlBitmapResolution");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HtmlBitmapResolutionSpecified
        {
            get
            {
                return this.htmlBitmapResolutionFieldSpecified;
            }
            set
            {
                this.htmlBitmapResolutionFieldSpecified = value;
                this.RaisePropertyChanged("HtmlBitmapResolutionSpecified");
            }
        }
    }
}
