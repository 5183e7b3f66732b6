namespace NormeRex.Data.Xml {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class MatrixTransformAnalysisTransformsTransformSettingsStandardCurveFit {
        
        private ChartCustomization chartCustomizationField;
        
        private BestFitSearch bestFitSearchField;
        
        private Method methodField;
        
        private CurveFitFlags flagsField;
        
        private CurveEvaluation[] evaluationsField;
        
        private object itemField;
        
        private Constraint[] fitConstraintsField;
        
        private int standardTypeField;
        
        private FitMethod fitMethodField;
        
        private string concentrationsField;
        
        private int zeroTypeField;
        
        private bool zeroTypeFieldSpecified;
        
        private int zeroGroupField;
        
        private bool zeroGroupFieldSpecified;
        
        private ChartAxisType xAxisTypeField;
        
        private bool xAxisTypeFieldSpecified;
        
        private ChartAxisType yAxisTypeField;
        
        private bool yAxisTypeFieldSpecified;
        
        private string xAxisTitleField;
        
        private string yAxisTitleField;
        
        private MatrixTransformAnalysisTransformsTransformSettingsStandardCurveFitFitToStandard fitToStandardField;
        
        private CurveFitCalculateFrom calculateFromField;
        
        private CurveFitWeightMethod weightMethodField;
        
        private bool weightMethodFieldSpecified;
        
        private CurveFitLogType xTransformField;
        
        private bool xTransformFieldSpecified;
        
        private CurveFitLogType yTransformField;
        
        private bool yTransformFieldSpecified;
        
        private double limitAccuracyField;
        
        private double limitPrecisionPcvField;
        
        private LimitPrecisionPcvSource limitPrecisionPcvSourceField;
        
        private bool limitPrecisionPcvSourceFieldSpecified;
        
        private CurveFitWeightInfinityResolution weightInfinityResolutionField;
        
        private bool weightInfinityResolutionFieldSpecified;
        
        private double weightInfinityReplacementFiniteMaxFactorField;
        
        private bool weightInfinityReplacementFiniteMaxFactorFieldSpecified;
        
        private string pointsOnCurveField;
        
        private ErrorBarsType errorBarsField;
        
        private bool errorBarsFieldSpecified;

		public MatrixTransformAnalysisTransformsTransformSettingsStandardCurveFit() {
			this.limitAccuracyField = 20D;
			this.limitPrecisionPcvField = 20D;
		}
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.normerex.com/ChartCustomizations")]
        public ChartCustomization ChartCustomization {
            get {
                return this.chartCustomizationField;
            }
            set {
                this.chartCustomizationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.normerex.com/bestfitsearch")]
        public BestFitSearch BestFitSearch {
            get {
                return this.bestFitSearchField;
            }
            set {
                this.bestFitSearchField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.normerex.com/bestfitsearch")]
        public Method Method {
            get {
                return this.methodField;
            }
            set {
                this.methodField = value;
            }
        }
        
        public CurveFitFlags Flags {
            get {
                return this.flagsField;
            }
            set {
                this.flagsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Evaluation", IsNullable=false)]
        public CurveEvaluation[] Evaluations {
            get {
                return this.evaluationsField;
            }
            set {
                this.evaluationsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Plates", typeof(MultiplateSettings))]
        [System.Xml.Serialization.XmlElementAttribute("Plexes", typeof(MultiplexSettings))]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Constraint", IsNullable=false)]
        public Constraint[] FitConstraints {
            get {
                return this.fitConstraintsField;
            }
            set {
                this.fitConstraintsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int StandardType {
            get {
                return this.standardTypeField;
            }
            set {
                this.standardTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public FitMethod FitMethod {
            get {
                return this.fitMethodField;
            }
            set {
                this.fitMethodField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Concentrations {
            get {
                return this.concentrationsField;
            }
            set {
                this.concentrationsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ZeroType {
            get {
                return this.zeroTypeField;
            }
            set {
                this.zeroTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ZeroTypeSpecified {
            get {
                return this.zeroTypeFieldSpecified;
            }
            set {
                this.zeroTypeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ZeroGroup {
            get {
                return this.zeroGroupField;
            }
            set {
                this.zeroGroupField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ZeroGroupSpecified {
            get {
                return this.zeroGroupFieldSpecified;
            }
            set {
                this.zeroGroupFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ChartAxisType XAxisType {
            get {
                return this.xAxisTypeField;
            }
            set {
                this.xAxisTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool XAxisTypeSpecified {
            get {
                return this.xAxisTypeFieldSpecified;
            }
            set {
                this.xAxisTypeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ChartAxisType YAxisType {
            get {
                return this.yAxisTypeField;
            }
            set {
                this.yAxisTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YAxisTypeSpecified {
            get {
                return this.yAxisTypeFieldSpecified;
            }
            set {
                this.yAxisTypeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string XAxisTitle {
            get {
                return this.xAxisTitleField;
            }
            set {
                this.xAxisTitleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string YAxisTitle {
            get {
                return this.yAxisTitleField;
            }
            set {
                this.yAxisTitleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public MatrixTransformAnalysisTransformsTransformSettingsStandardCurveFitFitToStandard FitToStandard {
            get {
                return this.fitToStandardField;
            }
            set {
                this.fitToStandardField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public CurveFitCalculateFrom CalculateFrom {
            get {
                return this.calculateFromField;
            }
            set {
                this.calculateFromField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public CurveFitWeightMethod WeightMethod {
            get {
                return this.weightMethodField;
            }
            set {
                this.weightMethodField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WeightMethodSpecified {
            get {
                return this.weightMethodFieldSpecified;
            }
            set {
                this.weightMethodFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public CurveFitLogType XTransform {
            get {
                return this.xTransformField;
            }
            set {
                this.xTransformField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool XTransformSpecified {
            get {
                return this.xTransformFieldSpecified;
            }
            set {
                this.xTransformFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public CurveFitLogType YTransform {
            get {
                return this.yTransformField;
            }
            set {
                this.yTransformField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YTransformSpecified {
            get {
                return this.yTransformFieldSpecified;
            }
            set {
                this.yTransformFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(20D)]
        public double LimitAccuracy {
            get {
                return this.limitAccuracyField;
            }
            set {
                this.limitAccuracyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(20D)]
        public double LimitPrecisionPcv {
            get {
                return this.limitPrecisionPcvField;
            }
            set {
                this.limitPrecisionPcvField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public LimitPrecisionPcvSource LimitPrecisionPcvSource {
            get {
                return this.limitPrecisionPcvSourceField;
            }
            set {
                this.limitPrecisionPcvSourceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LimitPrecisionPcvSourceSpecified {
            get {
                return this.limitPrecisionPcvSourceFieldSpecified;
            }
            set {
                this.limitPrecisionPcvSourceFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public CurveFitWeightInfinityResolution WeightInfinityResolution {
            get {
                return this.weightInfinityResolutionField;
            }
            set {
                this.weightInfinityResolutionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WeightInfinityResolutionSpecified {
            get {
                return this.weightInfinityResolutionFieldSpecified;
            }
            set {
                this.weightInfinityResolutionFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double WeightInfinityReplacementFiniteMaxFactor {
            get {
                return this.weightInfinityReplacementFiniteMaxFactorField;
            }
            set {
                this.weightInfinityReplacementFiniteMaxFactorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WeightInfinityReplacementFiniteMaxFactorSpecified {
            get {
                return this.weightInfinityReplacementFiniteMaxFactorFieldSpecified;
            }
            set {
                this.weightInfinityReplacementFiniteMaxFactorFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PointsOnCurve {
            get {
                return this.pointsOnCurveField;
            }
            set {
                this.pointsOnCurveField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ErrorBarsType ErrorBars {
            get {
                return this.errorBarsField;
            }
            set {
                this.errorBarsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ErrorBarsSpecified {
            get {
                return this.errorBarsFieldSpecified;
            }
            set {
                this.errorBarsFieldSpecified = value;
            }
        }
    }
}
