namespace NormeRex.Data.Xml {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/ReportSchema")]
    public class TableCellShape {
        
        public TableCellShape() {
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ShapeIconType Type { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TypeSpecified { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FillColour { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string LineColour { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double Width { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WidthSpecified { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double Height { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HeightSpecified { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double Top { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TopSpecified { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double Left { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LeftSpecified { get; set; }
    }
}
