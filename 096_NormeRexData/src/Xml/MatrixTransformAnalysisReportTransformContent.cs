namespace NormeRex.Data.Xml
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis", AnonymousType=true)]
    public class MatrixTransformAnalysisReportTransformContent : ReportItemBase {
        
        private MatrixTransformAnalysisReportTransformContentContent[] contentField;
        
        public MatrixTransformAnalysisReportTransformContent() {
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Content")]
        public MatrixTransformAnalysisReportTransformContentContent[] Content {
            get {
                return this.contentField;
            }
            set {
                this.contentField = value;
                this.RaisePropertyChanged("Content");
            }
        }
    }
}
