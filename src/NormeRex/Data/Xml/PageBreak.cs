using System;

namespace NormeRex.Data.Xml
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/ReportWordRender", AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.normerex.com/ReportWordRender", IsNullable=false)]
    public class PageBreak : BaseReportElement {
        
        private PageBreakOrientation orientationField;
        
        private bool orientationFieldSpecified;
        
        public PageBreak() {}
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public PageBreakOrientation Orientation {
            get {
                return this.orientationField;
            }
            set {
                this.orientationField = value;
                this.RaisePropertyChanged("Orientation");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OrientationSpecified {
            get {
                return this.orientationFieldSpecified;
            }
            set {
                this.orientationFieldSpecified = value;
                this.RaisePropertyChanged("OrientationSpecified");
            }
        }
    }
}
