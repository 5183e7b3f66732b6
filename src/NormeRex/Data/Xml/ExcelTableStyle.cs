namespace NormeRex.Data.Xml {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/ReportExcelRender")]
    public enum ExcelTableStyle {
        
        /// <remarks/>
        Background1,
        
        /// <remarks/>
        Background2,
        
        /// <remarks/>
        Background3,
        
        /// <remarks/>
        Background4,
        
        /// <remarks/>
        Background5,
        
        /// <remarks/>
        Background6,
    }
}
