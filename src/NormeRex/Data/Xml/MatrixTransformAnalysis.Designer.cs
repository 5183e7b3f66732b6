namespace NormeRex.Data.Xml {


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.normerex.example/matrixtransformanalysis", AnonymousType = true)]
    [System.SerializableAttribute()]
    public enum RawMatrixType {
        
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
        
        /// <remarks>A numeric matrix of no other kind (the protocol wizard's fallback).</remarks>
        Numeric,
        
        /// <remarks>A dynamic range matrix of a reading (PluginsInputStorage counts the raw matrices without them).</remarks>
        DynamicRange,
        
        /// <remarks>A calculated matrix among the raw ones, which PropertyEditorExternalContext leaves out of its matrix list (it lists the transforms' outputs after the raw matrices).</remarks>
        Calculated,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.normerex.example/matrixtransformanalysis", AnonymousType = true)]
    [System.SerializableAttribute()]
    public enum RawMatrixFieldType {
        
        /// <remarks/>
        String,
        
        /// <remarks/>
        Numeric,
        
        /// <remarks/>
        Temperature,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.normerex.example/matrixtransformanalysis", AnonymousType = true)]
    [System.SerializableAttribute()]
    public enum MatrixTransformAnalysisMatrixReportContentsConditionalFormatting {
        
        /// <remarks/>
        None,
        
        /// <remarks/>
        DataBar,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.normerex.example/matrixtransformanalysis", AnonymousType = true)]
    [System.SerializableAttribute()]
    public enum MatrixTransformAnalysisMatrixReportContentsConditionalFormattingDataBarBorder {
        
        /// <remarks/>
        Solid,
        
        /// <remarks/>
        None,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.normerex.example/matrixtransformanalysis", AnonymousType = true)]
    [System.SerializableAttribute()]
    public enum MatrixTransformAnalysisMatrixReportContentsConditionalFormattingDataBarFill {
        
        /// <remarks/>
        Solid,
        
        /// <remarks/>
        Gradient,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.normerex.example/matrixtransformanalysis", AnonymousType = true)]
    [System.SerializableAttribute()]
    public enum MatrixTransformAnalysisMatrixReportContentsSampleTableReplicates {
        
        /// <remarks/>
        Average,
        
        /// <remarks/>
        List,
        
        /// <remarks/>
        First,
        
        /// <remarks/>
        VerifyAllEqual,
        
        /// <remarks>The replicates as the run's constants give them (the protocol wizard's choice).</remarks>
        RuntimeConstants,
        
        /// <remarks>The distinct values of the replicates in one list (non-numeric field matrices; the cell evaluators).</remarks>
        Distinct,
        
        /// <remarks>Both the replicates and their group (the matrix transforms' outputs).</remarks>
        Both,
        
        /// <remarks>Neither replicates nor groups (unique and consolidated outputs).</remarks>
        Neither,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.normerex.example/matrixtransformanalysis", AnonymousType = true)]
    [System.SerializableAttribute()]
    public enum MatrixTransformAnalysisReportSampleTableFieldData {
        
        /// <remarks/>
        Before,
        
        /// <remarks/>
        After,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.normerex.example/matrixtransformanalysis", AnonymousType = true)]
    [System.SerializableAttribute()]
    public enum MatrixTransformAnalysisReportSampleTableRepOrientation {
        
        /// <remarks/>
        Horizontal,
        
        /// <remarks/>
        Vertical,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.normerex.example/matrixtransformanalysis", AnonymousType = true)]
    [System.SerializableAttribute()]
    public enum MatrixTransformAnalysisReportSampleTableOrderBySequence {
        
        /// <remarks/>
        Ascending,
        
        /// <remarks/>
        Descending,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.normerex.example/matrixtransformanalysis", AnonymousType = true)]
    [System.SerializableAttribute()]
    public enum XYPlotReportXAxisData {
        
        /// <remarks>The points' X (time) values (the analysis engine's name).</remarks>
        [System.Xml.Serialization.XmlEnumAttribute("X")]
        Time,
        
        /// <remarks>The points' index, one a computation cycle (the analysis engine's name).</remarks>
        [System.Xml.Serialization.XmlEnumAttribute("Index")]
        ComputationCycles,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.normerex.example/matrixtransformanalysis", AnonymousType = true)]
    [System.SerializableAttribute()]
    public enum MatrixTransformAnalysisReportMatrixTableFieldData {
        
        /// <remarks/>
        Before,
        
        /// <remarks/>
        After,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.normerex.example/matrixtransformanalysis", AnonymousType = true)]
    [System.SerializableAttribute()]
    public enum MatrixTableReportArrangement {
        
        /// <remarks/>
        Combined,
        
        /// <remarks/>
        Separate,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.normerex.example/matrixtransformanalysis", AnonymousType = true)]
    [System.SerializableAttribute()]
    public enum TransformSettingsExcludedResults {
        
        /// <remarks/>
        FlaggedNoValue,
        
        /// <remarks>The excluded point keeps its value and is flagged (the analysis engine's name).</remarks>
        [System.Xml.Serialization.XmlEnumAttribute("FlaggedWithValue")]
        ForceFlagOn,
        
        /// <remarks>The excluded point keeps its value, unflagged, equal to the input (the analysis engine's name).</remarks>
        [System.Xml.Serialization.XmlEnumAttribute("EqualInput")]
        ForceFlagOff,
        
        /// <remarks>Defaults the analysis engine's transforms give when no value is set; like FlaggedNoValue they flag with no value.</remarks>
        None,
        
        /// <remarks/>
        Both,
        
        /// <remarks/>
        Hidden,
        
        /// <remarks/>
        Never,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.normerex.example/matrixtransformanalysis", AnonymousType = true)]
    [System.SerializableAttribute()]
    public enum MatrixTransformAnalysisTransformsTransformSettingsXYReplicatesFunctionFunction {
        
        /// <remarks/>
        Average,
        
        /// <remarks/>
        Median,
        
        /// <remarks/>
        StandardDeviation,
        
        /// <remarks/>
        PercentageCV,
        
        /// <remarks/>
        Sum,
        
        /// <remarks/>
        Minimum,
        
        /// <remarks/>
        Maximum,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.normerex.example/matrixtransformanalysis", AnonymousType = true)]
    [System.SerializableAttribute()]
    public enum MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeResultIs {
        
        /// <remarks/>
        Slope,
        
        /// <remarks/>
        XAtCentreAbsolute,
        
        /// <remarks/>
        YAtCentreAbsolute,
        
        /// <remarks/>
        XAtCentreRelative,
        
        /// <remarks/>
        YAtCentreRelative,
        
        /// <remarks/>
        ExtrapolatedY,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.normerex.example/matrixtransformanalysis", AnonymousType = true)]
    [System.SerializableAttribute()]
    public enum MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeMaxIs {
        
        /// <remarks/>
        FastestIncrease,
        
        /// <remarks/>
        FastestDecrease,
        
        /// <remarks/>
        Auto,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.normerex.example/matrixtransformanalysis", AnonymousType = true)]
    [System.SerializableAttribute()]
    public enum MatrixTransformAnalysisTransformsTransformSettingsXYReductionXAtYCursorType {
        
        /// <remarks/>
        Absolute,
        
        /// <remarks/>
        RelativeFromFirstMeasured,
        
        /// <remarks/>
        RelativeFromFirstInRange,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.normerex.example/matrixtransformanalysis", AnonymousType = true)]
    [System.SerializableAttribute()]
    public enum MatrixTransformAnalysisTransformsTransformSettingsXYReductionXAtYResultIs {
        
        /// <remarks/>
        Absolute,
        
        /// <remarks/>
        RelativeFromFirstMeasured,
        
        /// <remarks/>
        RelativeFromFirstInRange,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.normerex.example/matrixtransformanalysis", AnonymousType = true)]
    [System.SerializableAttribute()]
    public enum MatrixTransformAnalysisTransformsTransformSettingsXYReductionYAtXCursorType {
        
        /// <remarks/>
        Absolute,
        
        /// <remarks/>
        RelativeFromFirstMeasured,
        
        /// <remarks/>
        RelativeFromFirstInRange,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.normerex.example/matrixtransformanalysis", AnonymousType = true)]
    [System.SerializableAttribute()]
    public enum MatrixTransformAnalysisTransformsTransformSettingsXYReductionXBetweenYCursorType {
        
        /// <remarks/>
        Absolute,
        
        /// <remarks/>
        RelativeFromFirstMeasured,
        
        /// <remarks/>
        RelativeFromFirstInRange,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.normerex.example/matrixtransformanalysis", AnonymousType = true)]
    [System.SerializableAttribute()]
    public enum MatrixTransformAnalysisTransformsTransformSettingsXYReductionPeakFitResult {
        
        /// <remarks/>
        X,
        
        /// <remarks/>
        Y,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.normerex.example/matrixtransformanalysis", AnonymousType = true)]
    [System.SerializableAttribute()]
    public enum MatrixTransformAnalysisTransformsTransformSettingsXYReductionPeakFitPeak {
        
        /// <remarks/>
        Max,
        
        /// <remarks/>
        Min,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.normerex.example/matrixtransformanalysis", AnonymousType = true)]
    [System.SerializableAttribute()]
    public enum MatrixTransformAnalysisTransformsTransformSettingsXYReductionPeakResult {
        
        /// <remarks/>
        X,
        
        /// <remarks/>
        Y,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.normerex.example/matrixtransformanalysis", AnonymousType = true)]
    [System.SerializableAttribute()]
    public enum MatrixTransformAnalysisTransformsTransformSettingsXYJoinCorrectSecondMatrixX {
        
        /// <remarks/>
        None,
        
        /// <remarks/>
        GapIsAverageInterval,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.normerex.example/matrixtransformanalysis", AnonymousType = true)]
    [System.SerializableAttribute()]
    public enum MatrixTransformAnalysisTransformsTransformSettingsXYBaselineCorrectionMethod {
        
        /// <remarks/>
        AverageBetweenX1AndX2,
        
        /// <remarks/>
        AverageOfNLowest,
        
        /// <remarks/>
        ProportionalN1LowestAndN2Highest,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.normerex.example/matrixtransformanalysis", AnonymousType = true)]
    [System.SerializableAttribute()]
    public enum MatrixTransformAnalysisTransformsTransformIncludeAssociation {
        
        /// <remarks/>
        All,
        
        /// <remarks/>
        Any,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.normerex.example/matrixtransformanalysis", AnonymousType = true)]
    [System.SerializableAttribute()]
    public enum MatrixTransformAnalysisTransformsTransformReportContentItemSampleTableColumnPosition {
        
        /// <remarks/>
        LeftMost,
        
        /// <remarks/>
        RightMost,
        
        /// <remarks/>
        AfterOutputMatrix,
        
        /// <remarks/>
        RightOfSample,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.normerex.example/matrixtransformanalysis", AnonymousType = true)]
    [System.SerializableAttribute()]
    public enum MatrixViewReportColouring {
        
        /// <remarks/>
        Layout,
        
        /// <remarks/>
        Heatmap,
    
        /// <remarks>No colouring: the values as a plain table.</remarks>
        NoColour,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.normerex.example/matrixtransformanalysis", AnonymousType = true)]
    [System.SerializableAttribute()]
    public enum MatrixTransformAnalysisTransformsTransformReportContentItemType {
        
        /// <remarks/>
        SampleTableColumn,
        
        /// <remarks/>
        Chart,
        
        /// <remarks/>
        Table,
        
        /// <remarks/>
        Text,
        
        /// <remarks/>
        Equation,
        
        /// <remarks/>
        Image,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlType(AnonymousType=true)]
    public enum MatrixXAxisType {
        
        /// <remarks/>
        Cycle,
        
        /// <remarks/>
        Time,
        
        /// <remarks/>
        Distance,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlType(AnonymousType=true)]
    public enum QualityControlObservationOutput {
        
        /// <remarks/>
        Table,
        
        /// <remarks/>
        CUSUM,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Levey-Jennings")]
        LeveyJennings,
        
        /// <remarks/>
        ControlChart,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlType(AnonymousType=true)]
    public enum ObservationSettingsNumericalFormattingType {
        
        /// <remarks/>
        DecimalPlaces,
        
        /// <remarks/>
        SignificantFigures,
        
        /// <remarks/>
        Scientific,
        
        /// <remarks/>
        All,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.normerex.example/ReportExcelRender", AnonymousType = true)]
    [System.SerializableAttribute()]
    public enum ReportGroupTableHeaderColConditionalFormattingDataBarBorder {
        
        /// <remarks/>
        Solid,
        
        /// <remarks/>
        None,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.normerex.example/ReportExcelRender", AnonymousType = true)]
    [System.SerializableAttribute()]
    public enum ReportGroupTableHeaderColColourScales {
        
        /// <remarks/>
        None,
        
        /// <remarks/>
        GreenYellowRed,
        
        /// <remarks/>
        RedYellowGreen,
        
        /// <remarks/>
        GreenWhiteRed,
        
        /// <remarks/>
        RedWhiteGreen,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.normerex.example/ReportExcelRender", AnonymousType = true)]
    [System.SerializableAttribute()]
    public enum ReportGroupTableHeaderColConditionalFormatting {
        
        /// <remarks/>
        None,
        
        /// <remarks/>
        DataBar,
    }
}
