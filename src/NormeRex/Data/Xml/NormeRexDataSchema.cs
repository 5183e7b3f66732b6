namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis", AnonymousType=true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class MatrixTransformAnalysisTransformsTransformSettingsXYBaselineCorrection : XYRangedBase {
        
        private MatrixTransformAnalysisTransformsTransformSettingsXYBaselineCorrectionMethod methodField;
        
        private bool methodFieldSpecified;
        
        private int xIndex1Field;
        
        private bool xIndex1FieldSpecified;
        
        private int xIndex2Field;
        
        private bool xIndex2FieldSpecified;
        
        private int nField;
        
        private bool nFieldSpecified;
        
        private int n1Field;
        
        private bool n1FieldSpecified;
        
        private int n2Field;
        
        private bool n2FieldSpecified;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public MatrixTransformAnalysisTransformsTransformSettingsXYBaselineCorrectionMethod Method {
            get {
                return this.methodField;
            }
            set {
                this.methodField = value;
this.RaisePropertyChanged("Method");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MethodSpecified {
            get {
                return this.methodFieldSpecified;
            }
            set {
                this.methodFieldSpecified = value;
this.RaisePropertyChanged("MethodSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int XIndex1 {
            get {
                return this.xIndex1Field;
            }
            set {
                this.xIndex1Field = value;
this.RaisePropertyChanged("XIndex1");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool XIndex1Specified {
            get {
                return this.xIndex1FieldSpecified;
            }
            set {
                this.xIndex1FieldSpecified = value;
this.RaisePropertyChanged("XIndex1Specified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int XIndex2 {
            get {
                return this.xIndex2Field;
            }
            set {
                this.xIndex2Field = value;
this.RaisePropertyChanged("XIndex2");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool XIndex2Specified {
            get {
                return this.xIndex2FieldSpecified;
            }
            set {
                this.xIndex2FieldSpecified = value;
this.RaisePropertyChanged("XIndex2Specified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int N {
            get {
                return this.nField;
            }
            set {
                this.nField = value;
this.RaisePropertyChanged("N");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NSpecified {
            get {
                return this.nFieldSpecified;
            }
            set {
                this.nFieldSpecified = value;
this.RaisePropertyChanged("NSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int N1 {
            get {
                return this.n1Field;
            }
            set {
                this.n1Field = value;
this.RaisePropertyChanged("N1");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool N1Specified {
            get {
                return this.n1FieldSpecified;
            }
            set {
                this.n1FieldSpecified = value;
this.RaisePropertyChanged("N1Specified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int N2 {
            get {
                return this.n2Field;
            }
            set {
                this.n2Field = value;
this.RaisePropertyChanged("N2");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool N2Specified {
            get {
                return this.n2FieldSpecified;
            }
            set {
                this.n2FieldSpecified = value;
this.RaisePropertyChanged("N2Specified");
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis", AnonymousType=true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class TransformSettingsXYBlankCorrection : XYRangedBase, NormeRex.Data.MatrixTransform.IBlankCorrectionTransformSettings {
        
        private byte blankTypeField;
        
        private bool blankTypeFieldSpecified;
        
        private string blankGroupField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte BlankType {
            get {
                return this.blankTypeField;
            }
            set {
                this.blankTypeField = value;
this.RaisePropertyChanged("BlankType");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BlankTypeSpecified {
            get {
                return this.blankTypeFieldSpecified;
            }
            set {
                this.blankTypeFieldSpecified = value;
this.RaisePropertyChanged("BlankTypeSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string BlankGroup {
            get {
                return this.blankGroupField;
            }
            set {
                this.blankGroupField = value;
this.RaisePropertyChanged("BlankGroup");
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis", AnonymousType=true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class TransformSettingsXYDualExpression : XYRangedBase, NormeRex.Data.MatrixTransform.IXYExpressionTransformSettings {
        
        private string expressionField;
        
        private bool chartIncludeInputField;
        
        public TransformSettingsXYDualExpression() {
            this.chartIncludeInputField = true;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Expression {
            get {
                return this.expressionField;
            }
            set {
                this.expressionField = value;
this.RaisePropertyChanged("Expression");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool ChartIncludeInput {
            get {
                return this.chartIncludeInputField;
            }
            set {
                this.chartIncludeInputField = value;
this.RaisePropertyChanged("ChartIncludeInput");
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis", AnonymousType=true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class TransformSettingsXYExpression : XYRangedBase, NormeRex.Data.MatrixTransform.IXYExpressionTransformSettings {
        
        private string expressionField;
        
        private bool chartIncludeInputField;
        
        public TransformSettingsXYExpression() {
            this.chartIncludeInputField = true;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Expression {
            get {
                return this.expressionField;
            }
            set {
                this.expressionField = value;
this.RaisePropertyChanged("Expression");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool ChartIncludeInput {
            get {
                return this.chartIncludeInputField;
            }
            set {
                this.chartIncludeInputField = value;
this.RaisePropertyChanged("ChartIncludeInput");
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis", AnonymousType=true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class TransformSettingsXYFit : XYRangedBase {
        
        private FitMethod fitMethodField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public FitMethod FitMethod {
            get {
                return this.fitMethodField;
            }
            set {
                this.fitMethodField = value;
this.RaisePropertyChanged("FitMethod");
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis", AnonymousType=true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class TransformSettingsXYJoin : XYBase, System.ComponentModel.INotifyPropertyChanged {
        
        private XAxisTimeViewType xAxisTimeViewTypeField;
        
        private bool xAxisTimeViewTypeFieldSpecified;
        
        private MatrixTransformAnalysisTransformsTransformSettingsXYJoinCorrectSecondMatrixX correctSecondMatrixXField;
        
        private bool correctSecondMatrixXFieldSpecified;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public XAxisTimeViewType XAxisTimeViewType {
            get {
                return this.xAxisTimeViewTypeField;
            }
            set {
                this.xAxisTimeViewTypeField = value;
this.RaisePropertyChanged("XAxisTimeViewType");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool XAxisTimeViewTypeSpecified {
            get {
                return this.xAxisTimeViewTypeFieldSpecified;
            }
            set {
                this.xAxisTimeViewTypeFieldSpecified = value;
this.RaisePropertyChanged("XAxisTimeViewTypeSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public MatrixTransformAnalysisTransformsTransformSettingsXYJoinCorrectSecondMatrixX CorrectSecondMatrixX {
            get {
                return this.correctSecondMatrixXField;
            }
            set {
                this.correctSecondMatrixXField = value;
this.RaisePropertyChanged("CorrectSecondMatrixX");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CorrectSecondMatrixXSpecified {
            get {
                return this.correctSecondMatrixXFieldSpecified;
            }
            set {
                this.correctSecondMatrixXFieldSpecified = value;
this.RaisePropertyChanged("CorrectSecondMatrixXSpecified");
            }
        }
        
        /// <remarks/>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) 
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) 
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis", AnonymousType=true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class MatrixTransformAnalysisTransformsTransformSettingsXYOutlierRemoval : XYRangedBase {
        
        private int numRegressionPointsField;
        
        private bool numRegressionPointsFieldSpecified;
        
        private string thresholdField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int NumRegressionPoints {
            get {
                return this.numRegressionPointsField;
            }
            set {
                this.numRegressionPointsField = value;
this.RaisePropertyChanged("NumRegressionPoints");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NumRegressionPointsSpecified {
            get {
                return this.numRegressionPointsFieldSpecified;
            }
            set {
                this.numRegressionPointsFieldSpecified = value;
this.RaisePropertyChanged("NumRegressionPointsSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Threshold {
            get {
                return this.thresholdField;
            }
            set {
                this.thresholdField = value;
this.RaisePropertyChanged("Threshold");
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis", AnonymousType=true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class MatrixTransformAnalysisTransformsTransformSettingsXYOutlierRemovalForHorizontal : XYRangedBase, NormeRex.Data.MatrixTransform.IReplicateOutlierRemovalTransformSettings {
        
        private int outliersToRemoveField;
        
        private bool outliersToRemoveFieldSpecified;
        
        private string pCVThresholdField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int OutliersToRemove {
            get {
                return this.outliersToRemoveField;
            }
            set {
                this.outliersToRemoveField = value;
this.RaisePropertyChanged("OutliersToRemove");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OutliersToRemoveSpecified {
            get {
                return this.outliersToRemoveFieldSpecified;
            }
            set {
                this.outliersToRemoveFieldSpecified = value;
this.RaisePropertyChanged("OutliersToRemoveSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PCVThreshold {
            get {
                return this.pCVThresholdField;
            }
            set {
                this.pCVThresholdField = value;
this.RaisePropertyChanged("PCVThreshold");
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis", AnonymousType=true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class MatrixTransformAnalysisTransformsTransformSettingsXYReductionAreaUnderCurve : XYRangedBase {
        
        private AreaUnderCurveMethod methodField;
        
        private bool methodFieldSpecified;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public AreaUnderCurveMethod Method {
            get {
                return this.methodField;
            }
            set {
                this.methodField = value;
this.RaisePropertyChanged("Method");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MethodSpecified {
            get {
                return this.methodFieldSpecified;
            }
            set {
                this.methodFieldSpecified = value;
this.RaisePropertyChanged("MethodSpecified");
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis", AnonymousType=true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class TransformSettingsXYReductionAverage : XYRangedBase {
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis", AnonymousType=true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class MatrixTransformAnalysisTransformsTransformSettingsXYReductionFitParameter : XYRangedBase {
        
        private FitMethod fitMethodField;
        
        private string parameterField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public FitMethod FitMethod {
            get {
                return this.fitMethodField;
            }
            set {
                this.fitMethodField = value;
this.RaisePropertyChanged("FitMethod");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Parameter {
            get {
                return this.parameterField;
            }
            set {
                this.parameterField = value;
this.RaisePropertyChanged("Parameter");
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis", AnonymousType=true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class TransformSettingsXYReductionFunction : XYRangedBase {
        
        private TransformFunction functionField;
        
        private bool functionFieldSpecified;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public TransformFunction Function {
            get {
                return this.functionField;
            }
            set {
                this.functionField = value;
this.RaisePropertyChanged("Function");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FunctionSpecified {
            get {
                return this.functionFieldSpecified;
            }
            set {
                this.functionFieldSpecified = value;
this.RaisePropertyChanged("FunctionSpecified");
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis", AnonymousType=true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlope : XYRangedBase {
        
        private int numRegressionPointsField;
        
        private bool numRegressionPointsFieldSpecified;
        
        private MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeMaxIs maxIsField;
        
        private bool maxIsFieldSpecified;
        
        private MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeResultIs resultIsField;
        
        private bool resultIsFieldSpecified;
        
        private string xForExtrapolationField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int NumRegressionPoints {
            get {
                return this.numRegressionPointsField;
            }
            set {
                this.numRegressionPointsField = value;
this.RaisePropertyChanged("NumRegressionPoints");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NumRegressionPointsSpecified {
            get {
                return this.numRegressionPointsFieldSpecified;
            }
            set {
                this.numRegressionPointsFieldSpecified = value;
this.RaisePropertyChanged("NumRegressionPointsSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeMaxIs MaxIs {
            get {
                return this.maxIsField;
            }
            set {
                this.maxIsField = value;
this.RaisePropertyChanged("MaxIs");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaxIsSpecified {
            get {
                return this.maxIsFieldSpecified;
            }
            set {
                this.maxIsFieldSpecified = value;
this.RaisePropertyChanged("MaxIsSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeResultIs ResultIs {
            get {
                return this.resultIsField;
            }
            set {
                this.resultIsField = value;
this.RaisePropertyChanged("ResultIs");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ResultIsSpecified {
            get {
                return this.resultIsFieldSpecified;
            }
            set {
                this.resultIsFieldSpecified = value;
this.RaisePropertyChanged("ResultIsSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string XForExtrapolation {
            get {
                return this.xForExtrapolationField;
            }
            set {
                this.xForExtrapolationField = value;
this.RaisePropertyChanged("XForExtrapolation");
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis", AnonymousType=true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class MatrixTransformAnalysisTransformsTransformSettingsXYReductionPeak : XYRangedBase, NormeRex.Data.MatrixTransform.IReductionPeakTransformSettings {
        
        private MatrixTransformAnalysisTransformsTransformSettingsXYReductionPeakResult resultField;
        
        private bool resultFieldSpecified;
        
        private ReductionPeaks peakField;
        
        private bool peakFieldSpecified;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public MatrixTransformAnalysisTransformsTransformSettingsXYReductionPeakResult Result {
            get {
                return this.resultField;
            }
            set {
                this.resultField = value;
this.RaisePropertyChanged("Result");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ResultSpecified {
            get {
                return this.resultFieldSpecified;
            }
            set {
                this.resultFieldSpecified = value;
this.RaisePropertyChanged("ResultSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ReductionPeaks Peak {
            get {
                return this.peakField;
            }
            set {
                this.peakField = value;
this.RaisePropertyChanged("Peak");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PeakSpecified {
            get {
                return this.peakFieldSpecified;
            }
            set {
                this.peakFieldSpecified = value;
this.RaisePropertyChanged("PeakSpecified");
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis", AnonymousType=true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class TransformSettingsXYReductionPeakFit : XYRangedBase, NormeRex.Data.MatrixTransform.IReductionPeakTransformSettings {
        
        private string interpolationIncrementField;
        
        private bool plotIncrementsField;
        
        private bool plotIncrementsFieldSpecified;
        
        private FitMethod fitMethodField;
        
        private MatrixTransformAnalysisTransformsTransformSettingsXYReductionPeakFitResult resultField;
        
        private bool resultFieldSpecified;
        
        private MatrixTransformAnalysisTransformsTransformSettingsXYReductionPeakFitPeak peakField;
        
        private bool peakFieldSpecified;
        
        public TransformSettingsXYReductionPeakFit() {
            this.fitMethodField = FitMethod.PolynomialOrder4Regression;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string InterpolationIncrement {
            get {
                return this.interpolationIncrementField;
            }
            set {
                this.interpolationIncrementField = value;
this.RaisePropertyChanged("InterpolationIncrement");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool PlotIncrements {
            get {
                return this.plotIncrementsField;
            }
            set {
                this.plotIncrementsField = value;
this.RaisePropertyChanged("PlotIncrements");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PlotIncrementsSpecified {
            get {
                return this.plotIncrementsFieldSpecified;
            }
            set {
                this.plotIncrementsFieldSpecified = value;
this.RaisePropertyChanged("PlotIncrementsSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(FitMethod.PolynomialOrder4Regression)]
        public FitMethod FitMethod {
            get {
                return this.fitMethodField;
            }
            set {
                this.fitMethodField = value;
this.RaisePropertyChanged("FitMethod");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public MatrixTransformAnalysisTransformsTransformSettingsXYReductionPeakFitResult Result {
            get {
                return this.resultField;
            }
            set {
                this.resultField = value;
this.RaisePropertyChanged("Result");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ResultSpecified {
            get {
                return this.resultFieldSpecified;
            }
            set {
                this.resultFieldSpecified = value;
this.RaisePropertyChanged("ResultSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public MatrixTransformAnalysisTransformsTransformSettingsXYReductionPeakFitPeak Peak {
            get {
                return this.peakField;
            }
            set {
                this.peakField = value;
this.RaisePropertyChanged("Peak");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PeakSpecified {
            get {
                return this.peakFieldSpecified;
            }
            set {
                this.peakFieldSpecified = value;
this.RaisePropertyChanged("PeakSpecified");
            }
        }
        
        /// <remarks>The peak kind, read as a reduction peak (Max or Min).</remarks>
        ReductionPeaks NormeRex.Data.MatrixTransform.IReductionPeakTransformSettings.Peak {
            get {
                return (ReductionPeaks)this.Peak;
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis", AnonymousType=true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class TransformSettingsXYReductionTotal : XYRangedBase {
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis", AnonymousType=true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class MatrixTransformAnalysisTransformsTransformSettingsXYReductionXAtY : XYRangedBase, NormeRex.Data.MatrixTransform.IXYReductionAtBasedTransformSettings {
        
        private string cursorField;
        
        private MatrixTransformAnalysisTransformsTransformSettingsXYReductionXAtYCursorType cursorTypeField;
        
        private bool cursorTypeFieldSpecified;
        
        private MatrixTransformAnalysisTransformsTransformSettingsXYReductionXAtYResultIs resultIsField;
        
        private bool resultIsFieldSpecified;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Cursor {
            get {
                return this.cursorField;
            }
            set {
                this.cursorField = value;
this.RaisePropertyChanged("Cursor");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public MatrixTransformAnalysisTransformsTransformSettingsXYReductionXAtYCursorType CursorType {
            get {
                return this.cursorTypeField;
            }
            set {
                this.cursorTypeField = value;
this.RaisePropertyChanged("CursorType");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CursorTypeSpecified {
            get {
                return this.cursorTypeFieldSpecified;
            }
            set {
                this.cursorTypeFieldSpecified = value;
this.RaisePropertyChanged("CursorTypeSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public MatrixTransformAnalysisTransformsTransformSettingsXYReductionXAtYResultIs ResultIs {
            get {
                return this.resultIsField;
            }
            set {
                this.resultIsField = value;
this.RaisePropertyChanged("ResultIs");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ResultIsSpecified {
            get {
                return this.resultIsFieldSpecified;
            }
            set {
                this.resultIsFieldSpecified = value;
this.RaisePropertyChanged("ResultIsSpecified");
            }
        }
    }
}
