namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class ScriptReport : ReportItemBase {
        
        public ScriptReport() {
        }
        
        /// <remarks>The report script's code.</remarks>
        [System.Xml.Serialization.XmlElementAttribute()]
        public string Code { get; set; }
    }
}
