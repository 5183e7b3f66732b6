namespace NormeRex.Data.Xml {
    
    /// <summary>
    /// Report element "HtmlPage": raw HTML snippets put into the head and body of an HTML export.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/ReportHtmlRender", AnonymousType=true)]
    public class HtmlPage : BaseReportElement {
        
        [System.Xml.Serialization.XmlElementAttribute("Head")]
        public HtmlPageHead[] Head { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute("Body")]
        public HtmlPageBody[] Body { get; set; }
    }
}
