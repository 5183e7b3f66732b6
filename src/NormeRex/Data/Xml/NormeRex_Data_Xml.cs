#pragma warning disable 1591

namespace NormeRex.Data.Xml {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    [System.Xml.Serialization.XmlInclude(typeof(GeneralCurveFitSettings))]
    [System.Xml.Serialization.XmlInclude(typeof(GeneralCurveFitSettingsBase))]
    [System.Xml.Serialization.XmlInclude(typeof(StandardCurveFitSettings))]
    [System.Xml.Serialization.XmlInclude(typeof(StandardCurveFitSettingsBase))]
    public abstract class CurveFitSettingsBase : object, System.ComponentModel.INotifyPropertyChanged {
        
        private ChartCustomization chartCustomizationField;
        
        private BestFitSearch bestFitSearchField;
        
        private Method methodField;
        
        private CurveFitFlags flagsField;
        
        private CurveFitOutOfRange outOfRangeField;
        
        private CurveEvaluation[] evaluationsField;
        
        private Constraint[] fitConstraintsField;
        
        private object itemField;
        
        private GeneralCurveFitCalibratorsData[] calibratorsField;
        
        private FitMethod fitMethodField;
        
        private double fitParameterConfidenceIntervalField;
        
        private ChartAxisType xAxisTypeField;

        private bool xAxisTypeFieldSpecified;

        private ChartAxisType yAxisTypeField;

        private bool yAxisTypeFieldSpecified;

        private string xAxisTitleField;
        
        private string yAxisTitleField;
        
        private string xAxisLogBaseField;
        
        private string yAxisLogBaseField;
        
        private CurveFitCalculateFrom calculateFromField;
        
        private CurveFitWeightMethod weightMethodField;

        private bool weightMethodFieldSpecified;

        private CurveFitLogType xTransformField;
        
        private CurveFitLogType yTransformField;

        private CurveFitWeightInfinityResolution weightInfinityResolutionField;

        private bool weightInfinityResolutionFieldSpecified;

        private double weightInfinityReplacementFiniteMaxFactorField;

        private bool weightInfinityReplacementFiniteMaxFactorFieldSpecified;

        private string pointsOnCurveField;
        
        private string chartTitleField;
        
        /// <remarks/>
        public CurveFitSettingsBase() {
            this.fitParameterConfidenceIntervalField = 0.95D;
            this.xTransformField = CurveFitLogType.None;
            this.yTransformField = CurveFitLogType.None;
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.normerex.com/ChartCustomizations")]
        public ChartCustomization ChartCustomization {
            get {
                return this.chartCustomizationField;
            }
            set {
                this.chartCustomizationField = value;
                this.RaisePropertyChanged("ChartCustomization");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.normerex.com/bestfitsearch")]
        public BestFitSearch BestFitSearch {
            get {
                return this.bestFitSearchField;
            }
            set {
                this.bestFitSearchField = value;
                this.RaisePropertyChanged("BestFitSearch");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.normerex.com/bestfitsearch")]
        public Method Method {
            get {
                return this.methodField;
            }
            set {
                this.methodField = value;
                this.RaisePropertyChanged("Method");
            }
        }
        
        /// <remarks/>
        public CurveFitFlags Flags {
            get {
                return this.flagsField;
            }
            set {
                this.flagsField = value;
                this.RaisePropertyChanged("Flags");
            }
        }
        
        /// <remarks/>
        public CurveFitOutOfRange OutOfRange {
            get {
                return this.outOfRangeField;
            }
            set {
                this.outOfRangeField = value;
                this.RaisePropertyChanged("OutOfRange");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Evaluation", IsNullable=false)]
        public CurveEvaluation[] Evaluations {
            get {
                return this.evaluationsField;
            }
            set {
                this.evaluationsField = value;
                this.RaisePropertyChanged("Evaluations");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Constraint[] FitConstraints {
            get {
                return this.fitConstraintsField;
            }
            set {
                this.fitConstraintsField = value;
                this.RaisePropertyChanged("FitConstraints");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Plates", typeof(MultiplateSettings))]
        [System.Xml.Serialization.XmlElementAttribute("Plexes", typeof(MultiplexSettings))]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
                this.RaisePropertyChanged("Item");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Data", IsNullable=false)]
        public GeneralCurveFitCalibratorsData[] Calibrators {
            get {
                return this.calibratorsField;
            }
            set {
                this.calibratorsField = value;
                this.RaisePropertyChanged("Calibrators");
            }
        }
        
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
        [System.ComponentModel.DefaultValueAttribute(0.95D)]
        public double FitParameterConfidenceInterval {
            get {
                return this.fitParameterConfidenceIntervalField;
            }
            set {
                this.fitParameterConfidenceIntervalField = value;
                this.RaisePropertyChanged("FitParameterConfidenceInterval");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ChartAxisType XAxisType {
            get {
                return this.xAxisTypeField;
            }
            set {
                this.xAxisTypeField = value;
                this.RaisePropertyChanged("XAxisType");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool XAxisTypeSpecified {
            get {
                return this.xAxisTypeFieldSpecified;
            }
            set {
                this.xAxisTypeFieldSpecified = value;
                this.RaisePropertyChanged("XAxisTypeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ChartAxisType YAxisType {
            get {
                return this.yAxisTypeField;
            }
            set {
                this.yAxisTypeField = value;
                this.RaisePropertyChanged("YAxisType");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YAxisTypeSpecified {
            get {
                return this.yAxisTypeFieldSpecified;
            }
            set {
                this.yAxisTypeFieldSpecified = value;
                this.RaisePropertyChanged("YAxisTypeSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string XAxisTitle {
            get {
                return this.xAxisTitleField;
            }
            set {
                this.xAxisTitleField = value;
                this.RaisePropertyChanged("XAxisTitle");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string YAxisTitle {
            get {
                return this.yAxisTitleField;
            }
            set {
                this.yAxisTitleField = value;
                this.RaisePropertyChanged("YAxisTitle");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string XAxisLogBase {
            get {
                return this.xAxisLogBaseField;
            }
            set {
                this.xAxisLogBaseField = value;
                this.RaisePropertyChanged("XAxisLogBase");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string YAxisLogBase {
            get {
                return this.yAxisLogBaseField;
            }
            set {
                this.yAxisLogBaseField = value;
                this.RaisePropertyChanged("YAxisLogBase");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public CurveFitCalculateFrom CalculateFrom {
            get {
                return this.calculateFromField;
            }
            set {
                this.calculateFromField = value;
                this.RaisePropertyChanged("CalculateFrom");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public CurveFitWeightMethod WeightMethod {
            get {
                return this.weightMethodField;
            }
            set {
                this.weightMethodField = value;
                this.RaisePropertyChanged("WeightMethod");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WeightMethodSpecified {
            get {
                return this.weightMethodFieldSpecified;
            }
            set {
                this.weightMethodFieldSpecified = value;
                this.RaisePropertyChanged("WeightMethodSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(CurveFitLogType.None)]
        public CurveFitLogType XTransform {
            get {
                return this.xTransformField;
            }
            set {
                this.xTransformField = value;
                this.RaisePropertyChanged("XTransform");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(CurveFitLogType.None)]
        public CurveFitLogType YTransform {
            get {
                return this.yTransformField;
            }
            set {
                this.yTransformField = value;
                this.RaisePropertyChanged("YTransform");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public CurveFitWeightInfinityResolution WeightInfinityResolution {
            get {
                return this.weightInfinityResolutionField;
            }
            set {
                this.weightInfinityResolutionField = value;
                this.RaisePropertyChanged("WeightInfinityResolution");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WeightInfinityResolutionSpecified {
            get {
                return this.weightInfinityResolutionFieldSpecified;
            }
            set {
                this.weightInfinityResolutionFieldSpecified = value;
                this.RaisePropertyChanged("WeightInfinityResolutionSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double WeightInfinityReplacementFiniteMaxFactor {
            get {
                return this.weightInfinityReplacementFiniteMaxFactorField;
            }
            set {
                this.weightInfinityReplacementFiniteMaxFactorField = value;
                this.RaisePropertyChanged("WeightInfinityReplacementFiniteMaxFactor");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WeightInfinityReplacementFiniteMaxFactorSpecified {
            get {
                return this.weightInfinityReplacementFiniteMaxFactorFieldSpecified;
            }
            set {
                this.weightInfinityReplacementFiniteMaxFactorFieldSpecified = value;
                this.RaisePropertyChanged("WeightInfinityReplacementFiniteMaxFactorSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PointsOnCurve {
            get {
                return this.pointsOnCurveField;
            }
            set {
                this.pointsOnCurveField = value;
                this.RaisePropertyChanged("PointsOnCurve");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ChartTitle {
            get {
                return this.chartTitleField;
            }
            set {
                this.chartTitleField = value;
                this.RaisePropertyChanged("ChartTitle");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <remarks/>
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GeneralCurveFitSettings))]
    public abstract class GeneralCurveFitSettingsBase : CurveFitSettingsBase {


    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public partial class GeneralCurveFitSettings : GeneralCurveFitSettingsBase, IFitSettings, IChartSettings, IChartAxisTypeSettings {
        private GeneralCurveFitSettingsPredictInput predictInputField;
        
        private bool predictInputFieldSpecified;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public GeneralCurveFitSettingsPredictInput PredictInput {
            get {
                return this.predictInputField;
            }
            set {
                this.predictInputField = value;
                this.RaisePropertyChanged("PredictInput");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PredictInputSpecified {
            get {
                return this.predictInputFieldSpecified;
            }
            set {
                this.predictInputFieldSpecified = value;
                this.RaisePropertyChanged("PredictInputSpecified");
            }
        }

        /// <remarks/>
        public bool FitMethodPerContainer {
            get;
        }
    }
}

#pragma warning restore 1591
