namespace NormeRex.Data.Xml {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/ReportHtmlRender")]
    public enum StyleTemplate {
        Simple,
        Style01,
        Style02,
        Style03,
        Style04,
        Style05,
        Style06,
        Style07,
        Style08,
        Style09,
        Style10,
    }
}
