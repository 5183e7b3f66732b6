using System.Xml.Serialization;

namespace PlugInSettings {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex/plugins")]
    [XmlRootAttribute(Namespace="http://www.normerex/plugins", IsNullable=false)]
    public class Quantitative {
        
        private Validation validationField;
        
        private QuantitativeFit fitField;
        
        private AxesAxis[] axesField;
        
        private QuantitativeNormalise normaliseField;
        
        private QuantitativeLDL lDLField;
        
        private QuantitativeCurveDataTable curveDataTableField;
        
        private QuantitativeGroupTable groupTableField;
        
        private Interpretation interpretationField;
        
        private string analyteField;
        
        private int chartWidthExcelColumnsField;
        
        private bool chartWidthExcelColumnsFieldSpecified;
        
        private bool noBlankCorrectionField;
        
        private bool noBlankCorrectionFieldSpecified;
        
        private int blankCorrectionGroupField;
        
        private bool blankCorrectionGroupFieldSpecified;
        
        private int blankCorrectionTypeField;
        
        private bool blankCorrectionTypeFieldSpecified;
        
        private string rawTextField;
        
        private bool includeMatrixSheetField;
        
        private bool includeMatrixSheetFieldSpecified;

        private QuantitativeTableReplicateOrientation tableReplicateOrientationField;

        private NumericalFormatMethod numericalFormattingRawField;
        
        private bool numericalFormattingRawFieldSpecified;
        
        private NumericalFormatMethod numericalFormattingConcField;
        
        private bool numericalFormattingConcFieldSpecified;
        
        private NumericalFormatMethod numericalFormattingPcvField;
        
        private bool numericalFormattingPcvFieldSpecified;

        
        public Validation Validation {
            get {
                return this.validationField;
            }
            set {
                this.validationField = value;
            }
        }
        
        public QuantitativeFit Fit {
            get {
                return this.fitField;
            }
            set {
                this.fitField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Axis", IsNullable=false)]
        public AxesAxis[] Axes {
            get {
                return this.axesField;
            }
            set {
                this.axesField = value;
            }
        }
        
        public QuantitativeNormalise Normalise {
            get {
                return this.normaliseField;
            }
            set {
                this.normaliseField = value;
            }
        }
        
        public QuantitativeLDL LDL {
            get {
                return this.lDLField;
            }
            set {
                this.lDLField = value;
            }
        }
        
        public QuantitativeCurveDataTable CurveDataTable {
            get {
                return this.curveDataTableField;
            }
            set {
                this.curveDataTableField = value;
            }
        }
        
        public QuantitativeGroupTable GroupTable {
            get {
                return this.groupTableField;
            }
            set {
                this.groupTableField = value;
            }
        }
        
        public Interpretation Interpretation {
            get {
                return this.interpretationField;
            }
            set {
                this.interpretationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Analyte {
            get {
                return this.analyteField;
            }
            set {
                this.analyteField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ChartWidthExcelColumns {
            get {
                return this.chartWidthExcelColumnsField;
            }
            set {
                this.chartWidthExcelColumnsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ChartWidthExcelColumnsSpecified {
            get {
                return this.chartWidthExcelColumnsFieldSpecified;
            }
            set {
                this.chartWidthExcelColumnsFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool NoBlankCorrection {
            get {
                return this.noBlankCorrectionField;
            }
            set {
                this.noBlankCorrectionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NoBlankCorrectionSpecified {
            get {
                return this.noBlankCorrectionFieldSpecified;
            }
            set {
                this.noBlankCorrectionFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int BlankCorrectionGroup {
            get {
                return this.blankCorrectionGroupField;
            }
            set {
                this.blankCorrectionGroupField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BlankCorrectionGroupSpecified {
            get {
                return this.blankCorrectionGroupFieldSpecified;
            }
            set {
                this.blankCorrectionGroupFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int BlankCorrectionType {
            get {
                return this.blankCorrectionTypeField;
            }
            set {
                this.blankCorrectionTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BlankCorrectionTypeSpecified {
            get {
                return this.blankCorrectionTypeFieldSpecified;
            }
            set {
                this.blankCorrectionTypeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string RawText {
            get {
                return this.rawTextField;
            }
            set {
                this.rawTextField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IncludeMatrixSheet {
            get {
                return this.includeMatrixSheetField;
            }
            set {
                this.includeMatrixSheetField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncludeMatrixSheetSpecified {
            get {
                return this.includeMatrixSheetFieldSpecified;
            }
            set {
                this.includeMatrixSheetFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public QuantitativeTableReplicateOrientation TableReplicateOrientation {
            get {
                return this.tableReplicateOrientationField;
            }
            set {
                this.tableReplicateOrientationField = value;
            }
        }     
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public NumericalFormatMethod NumericalFormattingRaw {
            get {
                return this.numericalFormattingRawField;
            }
            set {
                this.numericalFormattingRawField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NumericalFormattingRawSpecified {
            get {
                return this.numericalFormattingRawFieldSpecified;
            }
            set {
                this.numericalFormattingRawFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public NumericalFormatMethod NumericalFormattingConc {
            get {
                return this.numericalFormattingConcField;
            }
            set {
                this.numericalFormattingConcField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NumericalFormattingConcSpecified {
            get {
                return this.numericalFormattingConcFieldSpecified;
            }
            set {
                this.numericalFormattingConcFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public NumericalFormatMethod NumericalFormattingPcv {
            get {
                return this.numericalFormattingPcvField;
            }
            set {
                this.numericalFormattingPcvField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NumericalFormattingPcvSpecified {
            get {
                return this.numericalFormattingPcvFieldSpecified;
            }
            set {
                this.numericalFormattingPcvFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex/plugins")]
    public class Validation {
        
        private BooleanGroupExpression[] expressionField;
        
        private string tableTitleField;
        
        private ValidationAdviceType adviceTypeField;
        
        private bool adviceTypeFieldSpecified;
        
        private bool displaySpecifiedMessageOnlyField;
        
        private bool displaySpecifiedMessageOnlyFieldSpecified;
        
        private uint inputMatrixField;
        
        private bool inputMatrixFieldSpecified;
        
        private ValidationTableType tableTypeField;
        
        private bool tableTypeFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute("Expression")]
        public BooleanGroupExpression[] Expression {
            get {
                return this.expressionField;
            }
            set {
                this.expressionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TableTitle {
            get {
                return this.tableTitleField;
            }
            set {
                this.tableTitleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ValidationAdviceType AdviceType {
            get {
                return this.adviceTypeField;
            }
            set {
                this.adviceTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AdviceTypeSpecified {
            get {
                return this.adviceTypeFieldSpecified;
            }
            set {
                this.adviceTypeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DisplaySpecifiedMessageOnly {
            get {
                return this.displaySpecifiedMessageOnlyField;
            }
            set {
                this.displaySpecifiedMessageOnlyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DisplaySpecifiedMessageOnlySpecified {
            get {
                return this.displaySpecifiedMessageOnlyFieldSpecified;
            }
            set {
                this.displaySpecifiedMessageOnlyFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint InputMatrix {
            get {
                return this.inputMatrixField;
            }
            set {
                this.inputMatrixField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InputMatrixSpecified {
            get {
                return this.inputMatrixFieldSpecified;
            }
            set {
                this.inputMatrixFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ValidationTableType TableType {
            get {
                return this.tableTypeField;
            }
            set {
                this.tableTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TableTypeSpecified {
            get {
                return this.tableTypeFieldSpecified;
            }
            set {
                this.tableTypeFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex/plugins")]
    public class BooleanGroupExpression {
        
        private ComparisonOp opField;
        
        private int leftTypeField;
        
        private bool leftTypeFieldSpecified;
        
        private int leftGroupField;
        
        private bool leftGroupFieldSpecified;
        
        private int rightTypeField;
        
        private bool rightTypeFieldSpecified;
        
        private int rightGroupField;
        
        private bool rightGroupFieldSpecified;
        
        private double rightValueField;
        
        private bool rightValueFieldSpecified;
        
        private string failLabelField;
        
        private BooleanGroupExpressionLeftEvaluationType leftEvaluationTypeField;
        
        private bool leftEvaluationTypeFieldSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ComparisonOp Op {
            get {
                return this.opField;
            }
            set {
                this.opField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int LeftType {
            get {
                return this.leftTypeField;
            }
            set {
                this.leftTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LeftTypeSpecified {
            get {
                return this.leftTypeFieldSpecified;
            }
            set {
                this.leftTypeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int LeftGroup {
            get {
                return this.leftGroupField;
            }
            set {
                this.leftGroupField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LeftGroupSpecified {
            get {
                return this.leftGroupFieldSpecified;
            }
            set {
                this.leftGroupFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int RightType {
            get {
                return this.rightTypeField;
            }
            set {
                this.rightTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RightTypeSpecified {
            get {
                return this.rightTypeFieldSpecified;
            }
            set {
                this.rightTypeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int RightGroup {
            get {
                return this.rightGroupField;
            }
            set {
                this.rightGroupField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RightGroupSpecified {
            get {
                return this.rightGroupFieldSpecified;
            }
            set {
                this.rightGroupFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double RightValue {
            get {
                return this.rightValueField;
            }
            set {
                this.rightValueField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RightValueSpecified {
            get {
                return this.rightValueFieldSpecified;
            }
            set {
                this.rightValueFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FailLabel {
            get {
                return this.failLabelField;
            }
            set {
                this.failLabelField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public BooleanGroupExpressionLeftEvaluationType LeftEvaluationType
        {
            get {
                return this.leftEvaluationTypeField;
            }
            set {
                this.leftEvaluationTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LeftEvaluationTypeSpecified {
            get {
                return this.leftEvaluationTypeFieldSpecified;
            }
            set {
                this.leftEvaluationTypeFieldSpecified = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex/plugins")]
    public class Interpretation {
        
        private InterpretationExpression[] expressionField;
        
        private string defaultLabelField;
        
        private string defaultDescriptionField;
        
        private bool includeDescriptionField;
        
        private bool includeDescriptionFieldSpecified;
        
        private string excludeTypesField;
        
        private string excludedLabelField;
        
        private string labelTitleField;
        
        private string descriptionTitleField;
        
        private int descriptionColWidthField;
        
        private bool descriptionColWidthFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute("Expression")]
        public InterpretationExpression[] Expression {
            get {
                return this.expressionField;
            }
            set {
                this.expressionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DefaultLabel {
            get {
                return this.defaultLabelField;
            }
            set {
                this.defaultLabelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DefaultDescription {
            get {
                return this.defaultDescriptionField;
            }
            set {
                this.defaultDescriptionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IncludeDescription {
            get {
                return this.includeDescriptionField;
            }
            set {
                this.includeDescriptionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncludeDescriptionSpecified {
            get {
                return this.includeDescriptionFieldSpecified;
            }
            set {
                this.includeDescriptionFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ExcludeTypes {
            get {
                return this.excludeTypesField;
            }
            set {
                this.excludeTypesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ExcludedLabel {
            get {
                return this.excludedLabelField;
            }
            set {
                this.excludedLabelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string LabelTitle {
            get {
                return this.labelTitleField;
            }
            set {
                this.labelTitleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DescriptionTitle {
            get {
                return this.descriptionTitleField;
            }
            set {
                this.descriptionTitleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int DescriptionColWidth {
            get {
                return this.descriptionColWidthField;
            }
            set {
                this.descriptionColWidthField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DescriptionColWidthSpecified {
            get {
                return this.descriptionColWidthFieldSpecified;
            }
            set {
                this.descriptionColWidthFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex/plugins")]
    public class InterpretationExpression {
        
        private InterpretationExpressionOP opField;
        
        private string valueField;
        
        private string labelField;
        
        private string descriptionField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public InterpretationExpressionOP Op {
            get {
                return this.opField;
            }
            set {
                this.opField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Label {
            get {
                return this.labelField;
            }
            set {
                this.labelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex/plugins")]
    public class QuantitativeFit {
        
        private FitMethod methodField;
        
        private bool extrapolationEnabledField;
        
        private bool extrapolationEnabledFieldSpecified;
        
        private double logSmoothnessField;
        
        private bool logSmoothnessFieldSpecified;
        
        private QuantitativeFitParameterEstimates parameterEstimatesField;
        
        private bool parameterEstimatesFieldSpecified;
        
        private WeightMethod weightingField;
        
        private bool weightingFieldSpecified;
        
        private bool fitToAverageField;
        
        private bool fitToRawOrBlankCorrectedField;
        
        private bool fitToRawOrBlankCorrectedFieldSpecified;
        
        private bool calculateConcentrationForEachReplicateField;

        private bool rejectYValuesOutsideCalibratorsField;
        
        private bool rejectYValuesOutsideCalibratorsFieldSpecified;

        private bool logDataYField;
        
        private bool logDataYFieldSpecified;
        
        private bool logDataXField;
        
        private bool logDataXFieldSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public FitMethod Method {
            get {
                return this.methodField;
            }
            set {
                this.methodField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ExtrapolationEnabled {
            get {
                return this.extrapolationEnabledField;
            }
            set {
                this.extrapolationEnabledField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ExtrapolationEnabledSpecified {
            get {
                return this.extrapolationEnabledFieldSpecified;
            }
            set {
                this.extrapolationEnabledFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double LogSmoothness {
            get {
                return this.logSmoothnessField;
            }
            set {
                this.logSmoothnessField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LogSmoothnessSpecified {
            get {
                return this.logSmoothnessFieldSpecified;
            }
            set {
                this.logSmoothnessFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public QuantitativeFitParameterEstimates ParameterEstimates {
            get {
                return this.parameterEstimatesField;
            }
            set {
                this.parameterEstimatesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ParameterEstimatesSpecified {
            get {
                return this.parameterEstimatesFieldSpecified;
            }
            set {
                this.parameterEstimatesFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public WeightMethod Weighting
        {
            get
            {
                return this.weightingField;
            }
            set
            {
                this.weightingField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WeightingSpecified
        {
            get
            {
                return this.weightingFieldSpecified;
            }
            set
            {
                this.weightingFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool FitToAverage {
            get {
                return this.fitToAverageField;
            }
            set {
                this.fitToAverageField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool FitToRawOrBlankCorrected {
            get {
                return this.fitToRawOrBlankCorrectedField;
            }
            set {
                this.fitToRawOrBlankCorrectedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FitToRawOrBlankCorrectedSpecified {
            get {
                return this.fitToRawOrBlankCorrectedFieldSpecified;
            }
            set {
                this.fitToRawOrBlankCorrectedFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool CalculateConcentrationForEachReplicate {
            get {
                return this.calculateConcentrationForEachReplicateField;
            }
            set {
                this.calculateConcentrationForEachReplicateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool RejectYValuesOutsideCalibrators {
            get {
                return this.rejectYValuesOutsideCalibratorsField;
            }
            set {
                this.rejectYValuesOutsideCalibratorsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RejectYValuesOutsideCalibratorsSpecified
        {
            get
            {
                return this.rejectYValuesOutsideCalibratorsFieldSpecified;
            }
            set
            {
                this.rejectYValuesOutsideCalibratorsFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool LogDataY {
            get {
                return this.logDataYField;
            }
            set {
                this.logDataYField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LogDataYSpecified {
            get {
                return this.logDataYFieldSpecified;
            }
            set {
                this.logDataYFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool LogDataX {
            get {
                return this.logDataXField;
            }
            set {
                this.logDataXField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LogDataXSpecified {
            get {
                return this.logDataXFieldSpecified;
            }
            set {
                this.logDataXFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex/plugins")]
    public class AxesAxis {
        
        private AxesAxisID idField;
        
        private AxesAxisType typeField;
        
        private string titleField;
        
        private string unitsField;
        
        private double minField;
        
        private bool minFieldSpecified;
        
        private double maxField;
        
        private bool maxFieldSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public AxesAxisID Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public AxesAxisType Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Units {
            get {
                return this.unitsField;
            }
            set {
                this.unitsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double Min {
            get {
                return this.minField;
            }
            set {
                this.minField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MinSpecified {
            get {
                return this.minFieldSpecified;
            }
            set {
                this.minFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double Max {
            get {
                return this.maxField;
            }
            set {
                this.maxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaxSpecified {
            get {
                return this.maxFieldSpecified;
            }
            set {
                this.maxFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex/plugins")]
    public class QuantitativeNormalise {
        
        private QuantitativeNormaliseType typeField;
        
        private bool percentageField;
        
        private bool percentageFieldSpecified;
        
        private int sample1GroupField;
        
        private bool sample1GroupFieldSpecified;
        
        private int sample1TypeField;
        
        private int sample2GroupField;
        
        private bool sample2GroupFieldSpecified;
        
        private int sample2TypeField;
        
        private bool sample2TypeFieldSpecified;
        
        private string resultTitleField;
        
        private NumericalFormatMethod numericalFormattingNormalisedField;
        
        private bool numericalFormattingNormalisedFieldSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public QuantitativeNormaliseType Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Percentage {
            get {
                return this.percentageField;
            }
            set {
                this.percentageField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PercentageSpecified {
            get {
                return this.percentageFieldSpecified;
            }
            set {
                this.percentageFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Sample1Group {
            get {
                return this.sample1GroupField;
            }
            set {
                this.sample1GroupField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Sample1GroupSpecified {
            get {
                return this.sample1GroupFieldSpecified;
            }
            set {
                this.sample1GroupFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Sample1Type {
            get {
                return this.sample1TypeField;
            }
            set {
                this.sample1TypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Sample2Group {
            get {
                return this.sample2GroupField;
            }
            set {
                this.sample2GroupField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Sample2GroupSpecified {
            get {
                return this.sample2GroupFieldSpecified;
            }
            set {
                this.sample2GroupFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Sample2Type {
            get {
                return this.sample2TypeField;
            }
            set {
                this.sample2TypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Sample2TypeSpecified {
            get {
                return this.sample2TypeFieldSpecified;
            }
            set {
                this.sample2TypeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ResultTitle {
            get {
                return this.resultTitleField;
            }
            set {
                this.resultTitleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public NumericalFormatMethod NumericalFormattingNormalised {
            get {
                return this.numericalFormattingNormalisedField;
            }
            set {
                this.numericalFormattingNormalisedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NumericalFormattingNormalisedSpecified {
            get {
                return this.numericalFormattingNormalisedFieldSpecified;
            }
            set {
                this.numericalFormattingNormalisedFieldSpecified = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex/plugins")]
    public class QuantitativeLDL {
        
        private QuantitativeLDLMethod methodField;
        
        private int sampleTypeField;
        
        private int sampleGroupField;
        
        private double sDTimesField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public QuantitativeLDLMethod Method {
            get {
                return this.methodField;
            }
            set {
                this.methodField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int SampleType {
            get {
                return this.sampleTypeField;
            }
            set {
                this.sampleTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int SampleGroup {
            get {
                return this.sampleGroupField;
            }
            set {
                this.sampleGroupField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double SDTimes {
            get {
                return this.sDTimesField;
            }
            set {
                this.sDTimesField = value;
            }
        }
    }
}
