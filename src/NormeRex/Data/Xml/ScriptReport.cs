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

        /// <remarks>The report script's code and the assemblies and namespaces it uses, as a script (Script) has them
        /// (DefaultReportScript runs them).</remarks>
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.example/ScriptBase")]
        [System.Xml.Serialization.XmlArrayItemAttribute("Assembly", IsNullable=false)]
        public NormeRex.Data.Xml.Script.ScriptAssembly[] Assemblies { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.example/ScriptBase")]
        [System.Xml.Serialization.XmlArrayItemAttribute("Namespace", IsNullable=false)]
        public NormeRex.Data.Xml.Script.ScriptNamespace[] Namespaces { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.example/ScriptBase")]
        public string Code { get; set; }
    }
}
