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
    public class ReportFooter : BaseReportElement
    {
        
        private Alignment alignmentField;
        
        private bool alignmentFieldSpecified;
        
        private bool disableField;
        
        private bool disableFieldSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public Alignment Alignment
        {
            get
            {
                return this.alignmentField;
            }
            set
            {
                this.alignmentField = value;
                this.RaisePropertyChanged("Alignment");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AlignmentSpecified
        {
            get
            {
                return this.alignmentFieldSpecified;
            }
            set
            {
                this.alignmentFieldSpecified = value;
                this.RaisePropertyChanged("AlignmentSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Disable
        {
            get
            {
                return this.disableField;
            }
            set
            {
                this.disableField = value;
                this.RaisePropertyChanged("Disable");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DisableSpecified
        {
            get
            {
                return this.disableFieldSpecified;
            }
            set
            {
                this.disableFieldSpecified = value;
                this.RaisePropertyChanged("DisableSpecified");
            }
        }
    }
}
