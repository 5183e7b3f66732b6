namespace NormeRex.Desktop.Analysis.Daq {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum AssayDaqRunTimeCalculationsType {
        
        /// <remarks/>
        None,
        
        /// <remarks/>
        Auto,
        
        /// <remarks/>
        Specified,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum AssayDaqConfigurationDemoKineticsMode {
        
        /// <remarks/>
        Fast,
        
        /// <remarks/>
        Slow,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum AssayDaqConfigurationDemoReadDirection {
        
        /// <remarks/>
        Across,
        
        /// <remarks/>
        Down,
        
        /// <remarks/>
        AcrossSnake,
        
        /// <remarks/>
        DownSnake,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum AssayDaqType {
        
        /// <remarks/>
        Manta2xHLD,
        
        /// <remarks/>
        Manta2xMIS,

        /// <remarks/>
        PluginAutomate,

        /// <remarks/>
        PluginImport,

        /// <remarks/>
        Demo,
    }
}
