namespace NormeRex.Data.Xml {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum MatrixFieldType {
        
        /// <remarks/>
        String,
        
        /// <remarks/>
        Numeric,
        
        /// <remarks/>
        Text,
        
        /// <remarks>No field type is given (the default of the evaluator's ForMatrix).</remarks>
        NotDefined,
        
        /// <remarks>The background (blank) field of a matrix.</remarks>
        Background,
        
        /// <remarks>The main (measured) field of a matrix, which a script's expressions are evaluated on.</remarks>
        Main,
        
        /// <remarks>Field data given per sample (the protocol wizard's field data matrices of the sample table).</remarks>
        Sample,
        
        /// <remarks>Field data based on the plate map (the layout's positions).</remarks>
        PlateMap,
        /// <remarks>An endpoint field (one value a well), read by the sample table columns editor's qualification references.</remarks>
        Endpoint,
        /// <remarks>A hit caller's calls (text), in a look-up table matrix.</remarks>
        HitCaller,
    }
}
