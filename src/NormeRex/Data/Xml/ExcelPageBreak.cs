namespace NormeRex.Data.Xml {
    
    /// <summary>
    /// Report element "ExcelPageBreak": a page break on a worksheet (the sheet named, else the first).
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/ReportExcelRender", AnonymousType=true)]
    public class ExcelPageBreak : BaseReportElement {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SheetName { get; set; }
    }
}
