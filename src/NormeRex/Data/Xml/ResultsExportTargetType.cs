namespace NormeRex.Data.Xml {
    
    /// <summary>
    /// What exported results are written as (ReportingExtensions maps each to its file extension,
    /// report conversion format and security operation).
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum ResultsExportTargetType {
        
        PDF,
        
        XlsWorkbook,
        
        XlsxWorkbook,
        
        DOC,
        
        DOCX,
        
        XML,
        
        XSLT,
        
        PlugIn,
        
        /// <summary>A plain copy of the report to a file (the hub's one-off export).</summary>
        File,
    }
}
