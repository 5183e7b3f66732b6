namespace NormeRex.Data.Xml {
    
    /// <summary>
    /// Report element "Cells": single worksheet cells written by address (Excel export), optionally on a named sheet.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/ReportExcelRender", AnonymousType=true)]
    public class Cells : BaseReportElement {
        
        [System.Xml.Serialization.XmlElementAttribute("Cell")]
        public CellsCell[] Items { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SheetName { get; set; }
    }
    
    /// <summary>
    /// One cell of a <see cref="Cells"/> element: its address (Target, "A1" or "Sheet!A1"), value and look.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/ReportExcelRender", AnonymousType=true)]
    public class CellsCell {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Target { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Value { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Colour { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string BackColour { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool FormatAsText { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FormatAsTextSpecified { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Bold { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BoldSpecified { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Italics { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ItalicsSpecified { get; set; }
    }
}
