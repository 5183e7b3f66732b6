using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.normerex.com/matrixtransformanalysis")]
    public class DoseResponseCurvesSettings : object, System.ComponentModel.INotifyPropertyChanged, ICurveFitWithLimits, IFitSettings, IChartSettings, IChartAxisTypeSettings, IEquatable<DoseResponseCurvesSettings> {
        
        private ChartCustomization chartCustomizationField;
        
        private Method methodField;
        
        private DoseResponseCurvesSettingsEvaluation[] fitTableField;
        
        private Constraint[] fitConstraintsField;
        
        private UncommonDosesSettingsData uncommonDosesField;
        
        private string typeField;
        
        private string dosesField;
        
        private DoseResponseCurvesSettingsDoseBy doseByField;
        
        private double limitAccuracyField;
        
        private double limitPrecisionPcvField;
        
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
        
        private bool plotResponseForDoseCalculationField;
        
        private bool plotResponseForDoseCalculationFieldSpecified;
        
        private CurveFitWeightMethod weightMethodField;
        
        private bool weightMethodFieldSpecified;
        
        private CurveFitLogType xTransformField;
        
        private CurveFitLogType yTransformField;
        
        private string responseForDoseCalculationField;
        
        private bool plotSingleChartField;
        
        private bool plotSingleChartFieldSpecified;
        
        private TableSampleIcons tableSampleIconsField;
        
        private string chartTitleField;
        
        private DoseResponseCurvesMatrixOutput matrixOutputField;
        
        private bool plotSeparateChartsField;
        
        private ErrorBarsType errorBarsField;
        
        private PlotCalibrators plotCalibratorsField;
        
        public DoseResponseCurvesSettings() {
            this.doseByField = DoseResponseCurvesSettingsDoseBy.Group;
            this.limitAccuracyField = 20D;
            this.limitPrecisionPcvField = 20D;
            this.fitParameterConfidenceIntervalField = 0.95D;
            this.xTransformField = CurveFitLogType.None;
            this.yTransformField = CurveFitLogType.None;
            this.tableSampleIconsField = NormeRex.Data.Xml.TableSampleIcons.SampleType;
            this.matrixOutputField = DoseResponseCurvesMatrixOutput.ComputedDoses;
            this.plotSeparateChartsField = false;
            this.errorBarsField = ErrorBarsType.None;
            this.plotCalibratorsField = NormeRex.Data.Xml.PlotCalibrators.Replicates;
        }
        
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
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Evaluation", IsNullable=false)]
        public DoseResponseCurvesSettingsEvaluation[] FitTable {
            get {
                return this.fitTableField;
            }
            set {
                this.fitTableField = value;
                this.RaisePropertyChanged("FitTable");
            }
        }
        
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
        
        public UncommonDosesSettingsData UncommonDoses {
            get {
                return this.uncommonDosesField;
            }
            set {
                this.uncommonDosesField = value;
                this.RaisePropertyChanged("UncommonDoses");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
                this.RaisePropertyChanged("Type");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Doses {
            get {
                return this.dosesField;
            }
            set {
                this.dosesField = value;
                this.RaisePropertyChanged("Doses");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(DoseResponseCurvesSettingsDoseBy.Group)]
        public DoseResponseCurvesSettingsDoseBy DoseBy {
            get {
                return this.doseByField;
            }
            set {
                this.doseByField = value;
                this.RaisePropertyChanged("DoseBy");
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
                this.RaisePropertyChanged("LimitAccuracy");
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
                this.RaisePropertyChanged("LimitPrecisionPcv");
            }
        }
        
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
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool PlotResponseForDoseCalculation {
            get {
                return this.plotResponseForDoseCalculationField;
            }
            set {
                this.plotResponseForDoseCalculationField = value;
                this.RaisePropertyChanged("PlotResponseForDoseCalculation");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PlotResponseForDoseCalculationSpecified {
            get {
                return this.plotResponseForDoseCalculationFieldSpecified;
            }
            set {
                this.plotResponseForDoseCalculationFieldSpecified = value;
                this.RaisePropertyChanged("PlotResponseForDoseCalculationSpecified");
            }
        }
        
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
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ResponseForDoseCalculation {
            get {
                return this.responseForDoseCalculationField;
            }
            set {
                this.responseForDoseCalculationField = value;
                this.RaisePropertyChanged("ResponseForDoseCalculation");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool PlotSingleChart {
            get {
                return this.plotSingleChartField;
            }
            set {
                this.plotSingleChartField = value;
                this.RaisePropertyChanged("PlotSingleChart");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PlotSingleChartSpecified {
            get {
                return this.plotSingleChartFieldSpecified;
            }
            set {
                this.plotSingleChartFieldSpecified = value;
                this.RaisePropertyChanged("PlotSingleChartSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(NormeRex.Data.Xml.TableSampleIcons.SampleType)]
        public TableSampleIcons TableSampleIcons {
            get {
                return this.tableSampleIconsField;
            }
            set {
                this.tableSampleIconsField = value;
                this.RaisePropertyChanged("TableSampleIcons");
            }
        }
        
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
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(DoseResponseCurvesMatrixOutput.ComputedDoses)]
        public DoseResponseCurvesMatrixOutput MatrixOutput {
            get {
                return this.matrixOutputField;
            }
            set {
                this.matrixOutputField = value;
                this.RaisePropertyChanged("MatrixOutput");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool PlotSeparateCharts {
            get {
                return this.plotSeparateChartsField;
            }
            set {
                this.plotSeparateChartsField = value;
                this.RaisePropertyChanged("PlotSeparateCharts");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(NormeRex.Data.Xml.ErrorBarsType.None)]
        public ErrorBarsType ErrorBars {
            get {
                return this.errorBarsField;
            }
            set {
                this.errorBarsField = value;
                this.RaisePropertyChanged("ErrorBars");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(NormeRex.Data.Xml.PlotCalibrators.Replicates)]
        public PlotCalibrators PlotCalibrators {
            get {
                return this.plotCalibratorsField;
            }
            set {
                this.plotCalibratorsField = value;
                this.RaisePropertyChanged("PlotCalibrators");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public LimitPrecisionPcvSource LimitPrecisionPcvSource {
            get {
                return LimitPrecisionPcvSource.Output;
            }
        }

        public bool FitMethodPerContainer{
            get;
        }

        public BestFitSearch BestFitSearch {
            get;
        }

        public CurveFitWeightInfinityResolution WeightInfinityResolution {
            get;
        }

        public double WeightInfinityReplacementFiniteMaxFactor {
            get;
        }

        public bool WeightInfinityReplacementFiniteMaxFactorSpecified {
            get;
        }

        public bool Equals(DoseResponseCurvesSettings other)
        {
            if (other == null) return false;

            if (this == other) return true;

            if (DoseBy != other.DoseBy)
                return false;

            if (Doses != other.Doses)
                return false;

            if (Type != other.Type)
                return false;

            if (UncommonDoses == null ^ other.UncommonDoses == null)
                return false;

            if (UncommonDoses == null && other.UncommonDoses == null)
                return true;

            if (UncommonDoses?.UseCommonContainer != other.UncommonDoses?.UseCommonContainer)
                return false;

            if (UncommonDoses.Container.Length != other.UncommonDoses.Container.Length)
                return false;

            for (var ci = 0; ci < UncommonDoses.Container.Length; ci++)
            {
                if (UncommonDoses.Container[ci].Num != other.UncommonDoses.Container[ci].Num)
                    return false;

                if (UncommonDoses.Container[ci].Dose == null ^ other.UncommonDoses.Container[ci].Dose == null)
                    return false;

                if (UncommonDoses.Container[ci].Dose == null && other.UncommonDoses.Container[ci].Dose == null)
                    continue;

                if (UncommonDoses.Container[ci].Dose.Length != other.UncommonDoses.Container[ci].Dose.Length)
                    return false;

                for (var di = 0; di < UncommonDoses.Container[ci].Dose.Length; di++)
                {
                    if (UncommonDoses.Container[ci].Dose[di].Positions != other.UncommonDoses.Container[ci].Dose[di].Positions)
                        return false;

                    if (!UncommonDoses.Container[ci].Dose[di].Value.Equals(other.UncommonDoses.Container[ci].Dose[di].Value))
                        return false;
                }
            }

            return true;
        }
    }
}
