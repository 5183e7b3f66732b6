namespace NormeRex.Data.Xml {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/ReportSchema")]
    public enum StockImageType {
        
        /// <remarks/>
        Tick16,
        
        /// <remarks/>
        Cross16,
        
        /// <remarks/>
        Question16,
        
        /// <remarks/>
        Warning16,
        WELL384,
        Traffic,
        Tool,
        RAT,
        Property,
        ProductC,
        ProductB,
        ProductA,
        Notebook,
        Mouse,
        Microsoft,
        Man,
        MacSharePoint,
        InkPen,
        IEDDevice,
        Graph,
        Fumapic,
        FlaskRed,
        Face,
        EDA,
        Desktop,
        DataVisual,
        CylinderPink,
        Car,
        Calendar,
        Book,
        Beaker,
        BP,
        ArrowheadPink,
        Animal,
        
        Tick,
        
        Cross,
        
        Error,
        
        TriangleUp,
        
        TriangleDown,
        
        /// <remarks>No image (the plate QC report's rows without a pass or fail mark).</remarks>
        NoImage,
    }
}
