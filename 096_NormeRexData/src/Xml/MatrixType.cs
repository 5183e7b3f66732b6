namespace NormeRex.Data.Xml {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum MatrixType {
        
        /// <remarks/>
        Endpoint,
        
        /// <remarks/>
        Kinetics,
        
        /// <remarks/>
        Scan,
        
        /// <remarks/>
        Spectral,
        
        /// <remarks/>
        Field,
        
        /// <remarks/>
        ZFocusScan,
        
        /// <remarks/>
        Raw,
        
        /// <remarks/>
        Float_and_String,
        
        /// <remarks/>
        Sample,
        
        /// <remarks/>
        WellPlate,
        
        /// <remarks/>
        Plate,
        
        /// <remarks/>
        DynamicFits,
        
        /// <remarks/>
        KineticInterpretation,
        
        /// <remarks/>
        QuantitativeMelting,
        
        /// <remarks/>
        Calibration,
        
        /// <remarks/>
        Cojoined2DMatrix,
        
        /// <remarks/>
        Independent2DMatrix,
        
        /// <remarks/>
        Vector,
    }
}
