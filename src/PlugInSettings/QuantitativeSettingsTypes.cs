using System.Xml.Serialization;

namespace PlugInSettings {
    // The enums and element classes QuantitativeSettings.cs names, as the analysis plug-ins that read
    // them use them (AssayPlugIns.Analysis, Utility/PluginSettingsHelpers.cs).

    /// <summary>
    /// How a column's numbers are written: significant figures, decimal places or exponent form,
    /// with the number of figures or places at the end of the name (see AnalysisPlugInBase.GetNumberFormatting).
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex/plugins")]
    public enum NumericalFormatMethod {
        SigFigs2,
        SigFigs3,
        SigFigs4,
        SigFigs5,
        SigFigs6,
        DecimalPlaces0,
        DecimalPlaces1,
        DecimalPlaces2,
        DecimalPlaces3,
        DecimalPlaces4,
        DecimalPlaces5,
        DecimalPlaces6,
        Exponent1,
        Exponent2,
        Exponent3,
        Exponent4,
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex/plugins")]
    public enum QuantitativeTableReplicateOrientation {
        Horizontal,
        Vertical,
        OneGroupPerRow,
    }

    /// <summary>
    /// The operator of a validation rule, written in the settings as its symbol (the report shows
    /// the symbol, AnalysisPlugInBase.GetBooleanGroupExpressionOp).
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex/plugins")]
    public enum ComparisonOp {
        [XmlEnum("<")]
        LessThan,
        [XmlEnum("<=")]
        LessThanOrEqual,
        [XmlEnum(">")]
        GreaterThan,
        [XmlEnum(">=")]
        GreaterThanOrEqual,
        [XmlEnum("=")]
        Equal,
        [XmlEnum("!=")]
        NotEqual,
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex/plugins")]
    public enum InterpretationExpressionOP {
        [XmlEnum("<")]
        LessThan,
        [XmlEnum("<=")]
        LessThanOrEqual,
        [XmlEnum(">")]
        GreaterThan,
        [XmlEnum(">=")]
        GreaterThanOrEqual,
        [XmlEnum("=")]
        Equal,
        [XmlEnum("!=")]
        NotEqual,
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex/plugins")]
    public enum BooleanGroupExpressionLeftEvaluationType {
        Average,
        EachReplicateReportOne,
        NumNotFlaggedReplicates,
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex/plugins")]
    public enum ValidationTableType {
        Full,
        Simple,
        None,
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex/plugins")]
    public enum ValidationAdviceType {
        Warning,
        Error,
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex/plugins")]
    public enum QuantitativeNormaliseType {
        Absolute,
        SingleGroupWithCorrection,
        Normalise,
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex/plugins")]
    public enum QuantitativeLDLMethod {
        Raw,
        Concentration,
        InterpolatedRaw,
        RawAndConcentration,
        RawAndInterpolated,
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex/plugins")]
    public enum FitMethod {
        LinearRegression,
        PointToPoint,
        CubicSpline,
        CubicRegression,
        [XmlEnum("4PL")]
        Item4PL,
        [XmlEnum("5PL")]
        Item5PL,
        FallingExponential,
        MichaelisMenten,
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex/plugins")]
    public enum WeightMethod {
        None,
        [XmlEnum("1/X")]
        Item1OverX,
        [XmlEnum("1/X^2")]
        Item1OverXSquared,
        [XmlEnum("1/Y")]
        Item1OverY,
        [XmlEnum("1/Y^2")]
        Item1OverYSquared,
        [XmlEnum("X^2")]
        XSquared,
        [XmlEnum("Y^2")]
        YSquared,
        [XmlEnum("X*10")]
        XTimes10,
        [XmlEnum("Y*10")]
        YTimes10,
    }

    /// <summary>
    /// Whether the fit's starting parameters are estimated from the data (MantaFit.InitialEstimateMethod).
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex/plugins")]
    public enum QuantitativeFitParameterEstimates {
        Default,
        Method1,
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex/plugins")]
    public enum AxesAxisID {
        X,
        Y,
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex/plugins")]
    public enum AxesAxisType {
        Lin,
        Log,
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex/plugins")]
    public class QuantitativeCurveDataTable {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public NumericalFormatMethod NumericalFormattingPercentRecovery { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NumericalFormattingPercentRecoverySpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TableTitle { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IncludeRaw { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncludeRawSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IncludeRawAverage { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncludeRawAverageSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IncludeRawPCV { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncludeRawPCVSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IncludeNormalised { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncludeNormalisedSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IncludeNormalisedAverage { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncludeNormalisedAverageSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IncludeStandardError { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncludeStandardErrorSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IncludeBackFitValues { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncludeBackFitValuesSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IncludeBackFitAverage { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncludeBackFitAverageSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IncludeBackFitPCV { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncludeBackFitPCVSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string BackFitText { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IncludePercentRecovery { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncludePercentRecoverySpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IncludePercentRecoveryAverage { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncludePercentRecoveryAverageSpecified { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex/plugins")]
    public class QuantitativeGroupTable {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TableTitle { get; set; }

        public QuantitativeGroupTableWarnings Warnings { get; set; }

        // Read by QuantitativeBase: the concentration column (its title, units, replicates and average, the factor
        // the fitted concentrations are multiplied by), the raw column's average and %CV, the statistics of the
        // groups, the sample types the table shows (comma separated ids; all when absent), a footnote and the
        // alternative texts of the reported labels.
        public QuantitativeGroupTableStatisticOperations StatisticOperations { get; set; }

        public QuantitativeGroupTableFootnote Footnote { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("ConcentrationLabelAlternative")]
        public QuantitativeGroupTableConcentrationLabelAlternative[] ConcentrationLabelAlternative { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ConcentrationText { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ConcentrationUnits { get; set; }

        [System.ComponentModel.DefaultValueAttribute(true)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IncludeConcentrationReplicates { get; set; } = true;

        [System.ComponentModel.DefaultValueAttribute(true)]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IncludeConcentrationAverage { get; set; } = true;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IncludeRawAverage { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncludeRawAverageSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IncludeRawPCV { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncludeRawPCVSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string IncludeTypes { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double ConcentrationConversionFactor { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ConcentrationConversionFactorSpecified { get; set; }
    }

    /// <summary>
    /// The warnings column of the group table: the rules tested on the groups of the sample types
    /// listed (comma separated), each on the data matrix it names.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex/plugins")]
    public class QuantitativeGroupTableWarnings {
        [System.Xml.Serialization.XmlElementAttribute("Warning")]
        public QuantitativeGroupTableWarningsWarning[] Warning { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SampleTypes { get; set; }
    }

    /// <summary>
    /// One warning: a group whose value meets "Op Value" is labelled with Label.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex/plugins")]
    public class QuantitativeGroupTableWarningsWarning {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Data { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ComparisonOp Op { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double Value { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Label { get; set; }
    }

    /// <summary>
    /// The statistics of the group table, each of the groups' replicates (on unless set false).
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex/plugins")]
    public class QuantitativeGroupTableStatisticOperations {

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool CalculateSamplePercentageCV { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CalculateSamplePercentageCVSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool CalculateSampleStandardDeviation { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CalculateSampleStandardDeviationSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool CalculateSampleStandardError { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CalculateSampleStandardErrorSpecified { get; set; }
    }

    /// <summary>
    /// A note under the group table, in a row of the height given.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex/plugins")]
    public class QuantitativeGroupTableFootnote {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double RowHeight { get; set; }

        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value { get; set; }
    }

    /// <summary>
    /// The text shown in place of a reported label (ReportedResult) of the group table.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex/plugins")]
    public class QuantitativeGroupTableConcentrationLabelAlternative {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ReportedResult { get; set; }

        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value { get; set; }
    }
}
