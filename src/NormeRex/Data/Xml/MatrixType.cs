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
        /// <remarks>What the sample table columns editor takes a matrix it cannot find for.</remarks>
        FullMicroscopy,
        
        /// <remarks>A primary (measured) matrix, offered to a qualification reference of the sample table columns editor.</remarks>
        Primary,
        
        /// <remarks>An imported matrix, offered to a qualification reference of the sample table columns editor when its field type is Endpoint.</remarks>
        Imported,
        
        /// <remarks>A data matrix, which makes a qualification column available (the sample table columns editor).</remarks>
        DataMatrix,
        
        /// <remarks/>
        Cojoined2DMatrix,
        
        /// <remarks/>
        Independent2DMatrix,
        
        /// <remarks/>
        Vector,

        /// <remarks/>
        Numeric,

        /// <remarks/>
        Image,

        /// <remarks/>
        Manual,

        /// <remarks>No matrix selected (the transform editor's axis options leave it alone).</remarks>
        NotUsed,

        /// <remarks>A matrix derived by a transform, not measured.</remarks>
        Derived,

        /// <remarks>An endpoint matrix of one container; routed as an endpoint.</remarks>
        EndpointContainer,

        /// <remarks>An auxiliary matrix; the transform editor widens its relevant transforms list for one.</remarks>
        Auxiliary,

        /// <remarks>One value for the whole container.</remarks>
        Scalar,

        /// <remarks>The assay's quality control data.</remarks>
        AssayQCData,

        /// <remarks>A matrix of SAAM (suitability and acceptance) messages.</remarks>
        Saam,

        /// <remarks>A copy of another matrix.</remarks>
        Copy,

        /// <remarks>A heat map matrix.</remarks>
        Heatmap,

        /// <remarks>A kinetic heat map matrix.</remarks>
        KineticHeatmap,

        /// <remarks>A kinetic matrix with FCS data.</remarks>
        KineticWithFCS,

        /// <remarks>A look-up table matrix.</remarks>
        LookUpTable,

        /// <remarks>A text matrix; a transform reading one keeps its own x-axis setting.</remarks>
        Text,

        /// <remarks>A cage matrix; its x data are values.</remarks>
        Cages,

        /// <remarks>A matrix read from CSV; its x data are values.</remarks>
        MatrixCsv,
    }
}
