namespace NormeRex.Data.Xml {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/ReportSchema")]
    public enum ReportTextStyle {
        
        /// <remarks/>
        None,
        
        /// <remarks/>
        Normal,
        
        /// <remarks/>
        Error,
        
        /// <remarks/>
        CertificationError,
        Note,
        Success,
        Attention,
        Info,
        Warning,
        Body,
        Default,
        Plain,
        Control,
        Code,
        NoFormatting,
        excel_hyperlink,
        InTableText,
        InTableHeading,
        InTableHeadingUnit,
        JavaScriptSource,
        OuterClassTaskSource,
        Heading4,
        Heading5,
    }
}
