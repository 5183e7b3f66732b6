namespace NormeRex.Data.Xml {
	using System.Xml.Serialization;
	
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlRootAttribute("Plexes", Namespace="http://www.normerex.com/matrixtransformanalysis", IsNullable=false)]
	public class MultiplexSettings {
		
		private MultiplexSettingsContainer[] containerField;
		
		private double factorField;
		
		private bool factorFieldSpecified;
		
		private PlexesOperation operationField;
		
		private bool operationFieldSpecified;

		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("Container")]
		public MultiplexSettingsContainer[] Container
		{
			get
			{
				return this.containerField;
			}
			set
			{
				this.containerField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public double Factor
		{
			get
			{
				return this.factorField;
			}
			set
			{
				this.factorField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool FactorSpecified
		{
			get
			{
				return this.factorFieldSpecified;
			}
			set
			{
				this.factorFieldSpecified = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public PlexesOperation Operation
		{
			get
			{
				return this.operationField;
			}
			set
			{
				this.operationField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool OperationSpecified
		{
			get
			{
				return this.operationFieldSpecified;
			}
			set
			{
				this.operationFieldSpecified = value;
			}
		}
	}
	
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class MultiplexSettingsContainer {
		
		private double startConcentrationField;
		
		private bool startConcentrationFieldSpecified;
		
		private string concentrationsField;
		
		private string unitsField;
		public MultiplexSettingsContainer() {
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public double StartConcentration
		{
			get
			{
				return this.startConcentrationField;
			}
			set
			{
				this.startConcentrationField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool StartConcentrationSpecified
		{
			get
			{
				return this.startConcentrationFieldSpecified;
			}
			set
			{
				this.startConcentrationFieldSpecified = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Concentrations
		{
			get
			{
				return this.concentrationsField;
			}
			set
			{
				this.concentrationsField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Units
		{
			get
			{
				return this.unitsField;
			}
			set
			{
				this.unitsField = value;
			}
		}
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public CurveFitWeightMethod WeightMethod { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool WeightMethodSpecified { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public FitMethod FitMethod { get; set; }

		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool FitMethodSpecified { get; set; }
	}
	
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlRootAttribute("Plates", Namespace="http://www.normerex.com/matrixtransformanalysis", IsNullable=false)]
	public class MultiplateSettings {
		
		private PlatesContainer[] containerField;
		public MultiplateSettings() {
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("Container")]
		public PlatesContainer[] Container
		{
			get
			{
				return this.containerField;
			}
			set
			{
				this.containerField = value;
			}
		}
	}
	
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class PlatesContainer {
		
		private string concentrationsField;
		public PlatesContainer() {
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Concentrations
		{
			get
			{
				return this.concentrationsField;
			}
			set
			{
				this.concentrationsField = value;
			}
		}
	}
	
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class MatrixTransformAnalysisTransformsTransformSettingsDoseResponseCurves {
		
		private ChartCustomization chartCustomizationField;
		
		private DoseResponseCurvesSettingsEvaluation[] fitTableField;
		
		private Constraint[] fitConstraintsField;
		
		private int typeField;
		
		private string dosesField;
		
		private double limitAccuracyField;
		
		private double limitPrecisionPcvField;
		
		private FitMethod fitMethodField;
		
		private ChartAxisType xAxisTypeField;
		
		private bool xAxisTypeFieldSpecified;
		
		private ChartAxisType yAxisTypeField;
		
		private bool yAxisTypeFieldSpecified;
		
		private string xAxisTitleField;
		
		private string yAxisTitleField;
		
		private bool plotResponseForDoseCalculationField;
		
		private bool plotResponseForDoseCalculationFieldSpecified;
		
		private CurveFitWeightMethod weightMethodField;
		
		private bool weightMethodFieldSpecified;
		
		private CurveFitLogType xTransformField;
		
		private bool xTransformFieldSpecified;
		
		private CurveFitLogType yTransformField;
		
		private bool yTransformFieldSpecified;
		
		private string responseForDoseCalculationField;
		
		private bool plotSingleChartField;
		
		private bool plotSingleChartFieldSpecified;
		public MatrixTransformAnalysisTransformsTransformSettingsDoseResponseCurves() {
			this.limitAccuracyField = 20;
			this.limitPrecisionPcvField = 20;
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.normerex.com/ChartCustomizations")]
		public ChartCustomization ChartCustomization
		{
			get
			{
				return this.chartCustomizationField;
			}
			set
			{
				this.chartCustomizationField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlArrayItemAttribute("Evaluation", IsNullable=false)]
		public DoseResponseCurvesSettingsEvaluation[] FitTable
		{
			get
			{
				return this.fitTableField;
			}
			set
			{
				this.fitTableField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlArrayItemAttribute("Constraint", IsNullable=false)]
		public Constraint[] FitConstraints
		{
			get
			{
				return this.fitConstraintsField;
			}
			set
			{
				this.fitConstraintsField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public int Type
		{
			get
			{
				return this.typeField;
			}
			set
			{
				this.typeField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Doses
		{
			get
			{
				return this.dosesField;
			}
			set
			{
				this.dosesField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		[System.ComponentModel.DefaultValueAttribute(20D)]
		public double LimitAccuracy
		{
			get
			{
				return this.limitAccuracyField;
			}
			set
			{
				this.limitAccuracyField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		[System.ComponentModel.DefaultValueAttribute(20D)]
		public double LimitPrecisionPcv
		{
			get
			{
				return this.limitPrecisionPcvField;
			}
			set
			{
				this.limitPrecisionPcvField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public FitMethod FitMethod
		{
			get
			{
				return this.fitMethodField;
			}
			set
			{
				this.fitMethodField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public ChartAxisType XAxisType
		{
			get
			{
				return this.xAxisTypeField;
			}
			set
			{
				this.xAxisTypeField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool XAxisTypeSpecified
		{
			get
			{
				return this.xAxisTypeFieldSpecified;
			}
			set
			{
				this.xAxisTypeFieldSpecified = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public ChartAxisType YAxisType
		{
			get
			{
				return this.yAxisTypeField;
			}
			set
			{
				this.yAxisTypeField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool YAxisTypeSpecified
		{
			get
			{
				return this.yAxisTypeFieldSpecified;
			}
			set
			{
				this.yAxisTypeFieldSpecified = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string XAxisTitle
		{
			get
			{
				return this.xAxisTitleField;
			}
			set
			{
				this.xAxisTitleField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string YAxisTitle
		{
			get
			{
				return this.yAxisTitleField;
			}
			set
			{
				this.yAxisTitleField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool PlotResponseForDoseCalculation
		{
			get
			{
				return this.plotResponseForDoseCalculationField;
			}
			set
			{
				this.plotResponseForDoseCalculationField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool PlotResponseForDoseCalculationSpecified
		{
			get
			{
				return this.plotResponseForDoseCalculationFieldSpecified;
			}
			set
			{
				this.plotResponseForDoseCalculationFieldSpecified = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public CurveFitWeightMethod WeightMethod
		{
			get
			{
				return this.weightMethodField;
			}
			set
			{
				this.weightMethodField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool WeightMethodSpecified
		{
			get
			{
				return this.weightMethodFieldSpecified;
			}
			set
			{
				this.weightMethodFieldSpecified = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public CurveFitLogType XTransform
		{
			get
			{
				return this.xTransformField;
			}
			set
			{
				this.xTransformField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool XTransformSpecified
		{
			get
			{
				return this.xTransformFieldSpecified;
			}
			set
			{
				this.xTransformFieldSpecified = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public CurveFitLogType YTransform
		{
			get
			{
				return this.yTransformField;
			}
			set
			{
				this.yTransformField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool YTransformSpecified
		{
			get
			{
				return this.yTransformFieldSpecified;
			}
			set
			{
				this.yTransformFieldSpecified = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string ResponseForDoseCalculation
		{
			get
			{
				return this.responseForDoseCalculationField;
			}
			set
			{
				this.responseForDoseCalculationField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool PlotSingleChart
		{
			get
			{
				return this.plotSingleChartField;
			}
			set
			{
				this.plotSingleChartField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool PlotSingleChartSpecified
		{
			get
			{
				return this.plotSingleChartFieldSpecified;
			}
			set
			{
				this.plotSingleChartFieldSpecified = value;
			}
		}
	}
	
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class DoseResponseCurvesSettingsEvaluation : IEvaluation {
		
		private NumericalFormatting numericalFormattingField;
		
		private ReportLabelRule[] sampleReportLabelField;
		
		private string descriptionField;
		
		private string expressionField;
		public DoseResponseCurvesSettingsEvaluation() {
		}

		/// <remarks/>
		public NumericalFormatting NumericalFormatting
		{
			get
			{
				return this.numericalFormattingField;
			}
			set
			{
				this.numericalFormattingField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlArrayItemAttribute("Rule", IsNullable=false)]
		public ReportLabelRule[] SampleReportLabel
		{
			get
			{
				return this.sampleReportLabelField;
			}
			set
			{
				this.sampleReportLabelField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Description
		{
			get
			{
				return this.descriptionField;
			}
			set
			{
				this.descriptionField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Expression
		{
			get
			{
				return this.expressionField;
			}
			set
			{
				this.expressionField = value;
			}
		}
		
		private string nameField;
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Name
		{
			get
			{
				return this.nameField;
			}
			set
			{
				this.nameField = value;
			}
		}
		
		/// <summary>A fit table entry is an expression on the sample's fit parameters, read as it is.</summary>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public CurveEvaluationType Type
		{
			get
			{
				return CurveEvaluationType.Parameter;
			}
		}
		
		private bool plotField;
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool Plot
		{
			get
			{
				return this.plotField;
			}
			set
			{
				this.plotField = value;
			}
		}
	}
	
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class Constraint {
		
		private string coeffField;
		
		private string fixedField;
		
		private string lowerBoundField;
		
		private string upperBoundField;
		public Constraint() {
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Coeff
		{
			get
			{
				return this.coeffField;
			}
			set
			{
				this.coeffField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Fixed
		{
			get
			{
				return this.fixedField;
			}
			set
			{
				this.fixedField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string LowerBound
		{
			get
			{
				return this.lowerBoundField;
			}
			set
			{
				this.lowerBoundField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string UpperBound
		{
			get
			{
				return this.upperBoundField;
			}
			set
			{
				this.upperBoundField = value;
			}
		}
	}
	
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class MatrixTransformAnalysisTransformsTransformSettingsGeneralCurveFit {
		
		private ChartCustomization chartCustomizationField;
		
		private BestFitSearch bestFitSearchField;
		
		private Method methodField;
		
		private CurveFitFlags flagsField;
		
		private CurveEvaluation[] evaluationsField;
		
		private Constraint[] fitConstraintsField;
		
		private GeneralCurveFitCalibratorsData[] calibratorsField;
		
		private FitMethod fitMethodField;
		
		private ChartAxisType xAxisTypeField;
		
		private bool xAxisTypeFieldSpecified;
		
		private ChartAxisType yAxisTypeField;
		
		private bool yAxisTypeFieldSpecified;
		
		private string xAxisTitleField;
		
		private string yAxisTitleField;
		
		private CurveFitCalculateFrom calculateFromField;
		
		private CurveFitWeightMethod weightMethodField;
		
		private bool weightMethodFieldSpecified;
		
		private CurveFitLogType xTransformField;
		
		private bool xTransformFieldSpecified;
		
		private CurveFitLogType yTransformField;
		
		private bool yTransformFieldSpecified;
		
		private CurveFitWeightInfinityResolution weightInfinityResolutionField;
		
		private bool weightInfinityResolutionFieldSpecified;
		
		private double weightInfinityReplacementFiniteMaxFactorField;
		
		private bool weightInfinityReplacementFiniteMaxFactorFieldSpecified;
		
		private string pointsOnCurveField;
		
		private GeneralCurveFitSettingsPredictInput predictInputField;
		
		private bool predictInputFieldSpecified;
		public MatrixTransformAnalysisTransformsTransformSettingsGeneralCurveFit() {
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.normerex.com/ChartCustomizations")]
		public ChartCustomization ChartCustomization
		{
			get
			{
				return this.chartCustomizationField;
			}
			set
			{
				this.chartCustomizationField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.normerex.com/bestfitsearch")]
		public BestFitSearch BestFitSearch
		{
			get
			{
				return this.bestFitSearchField;
			}
			set
			{
				this.bestFitSearchField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.normerex.com/bestfitsearch")]
		public Method Method
		{
			get
			{
				return this.methodField;
			}
			set
			{
				this.methodField = value;
			}
		}
		
		/// <remarks/>
		public CurveFitFlags Flags
		{
			get
			{
				return this.flagsField;
			}
			set
			{
				this.flagsField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlArrayItemAttribute("Evaluation", IsNullable=false)]
		public CurveEvaluation[] Evaluations
		{
			get
			{
				return this.evaluationsField;
			}
			set
			{
				this.evaluationsField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlArrayItemAttribute("Constraint", IsNullable=false)]
		public Constraint[] FitConstraints
		{
			get
			{
				return this.fitConstraintsField;
			}
			set
			{
				this.fitConstraintsField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlArrayItemAttribute("Data", IsNullable=false)]
		public GeneralCurveFitCalibratorsData[] Calibrators
		{
			get
			{
				return this.calibratorsField;
			}
			set
			{
				this.calibratorsField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public FitMethod FitMethod
		{
			get
			{
				return this.fitMethodField;
			}
			set
			{
				this.fitMethodField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public ChartAxisType XAxisType
		{
			get
			{
				return this.xAxisTypeField;
			}
			set
			{
				this.xAxisTypeField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool XAxisTypeSpecified
		{
			get
			{
				return this.xAxisTypeFieldSpecified;
			}
			set
			{
				this.xAxisTypeFieldSpecified = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public ChartAxisType YAxisType
		{
			get
			{
				return this.yAxisTypeField;
			}
			set
			{
				this.yAxisTypeField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool YAxisTypeSpecified
		{
			get
			{
				return this.yAxisTypeFieldSpecified;
			}
			set
			{
				this.yAxisTypeFieldSpecified = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string XAxisTitle
		{
			get
			{
				return this.xAxisTitleField;
			}
			set
			{
				this.xAxisTitleField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string YAxisTitle
		{
			get
			{
				return this.yAxisTitleField;
			}
			set
			{
				this.yAxisTitleField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public CurveFitCalculateFrom CalculateFrom
		{
			get
			{
				return this.calculateFromField;
			}
			set
			{
				this.calculateFromField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public CurveFitWeightMethod WeightMethod
		{
			get
			{
				return this.weightMethodField;
			}
			set
			{
				this.weightMethodField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool WeightMethodSpecified
		{
			get
			{
				return this.weightMethodFieldSpecified;
			}
			set
			{
				this.weightMethodFieldSpecified = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public CurveFitLogType XTransform
		{
			get
			{
				return this.xTransformField;
			}
			set
			{
				this.xTransformField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool XTransformSpecified
		{
			get
			{
				return this.xTransformFieldSpecified;
			}
			set
			{
				this.xTransformFieldSpecified = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public CurveFitLogType YTransform
		{
			get
			{
				return this.yTransformField;
			}
			set
			{
				this.yTransformField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool YTransformSpecified
		{
			get
			{
				return this.yTransformFieldSpecified;
			}
			set
			{
				this.yTransformFieldSpecified = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public CurveFitWeightInfinityResolution WeightInfinityResolution
		{
			get
			{
				return this.weightInfinityResolutionField;
			}
			set
			{
				this.weightInfinityResolutionField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool WeightInfinityResolutionSpecified
		{
			get
			{
				return this.weightInfinityResolutionFieldSpecified;
			}
			set
			{
				this.weightInfinityResolutionFieldSpecified = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public double WeightInfinityReplacementFiniteMaxFactor
		{
			get
			{
				return this.weightInfinityReplacementFiniteMaxFactorField;
			}
			set
			{
				this.weightInfinityReplacementFiniteMaxFactorField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool WeightInfinityReplacementFiniteMaxFactorSpecified
		{
			get
			{
				return this.weightInfinityReplacementFiniteMaxFactorFieldSpecified;
			}
			set
			{
				this.weightInfinityReplacementFiniteMaxFactorFieldSpecified = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string PointsOnCurve
		{
			get
			{
				return this.pointsOnCurveField;
			}
			set
			{
				this.pointsOnCurveField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public GeneralCurveFitSettingsPredictInput PredictInput
		{
			get
			{
				return this.predictInputField;
			}
			set
			{
				this.predictInputField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool PredictInputSpecified
		{
			get
			{
				return this.predictInputFieldSpecified;
			}
			set
			{
				this.predictInputFieldSpecified = value;
			}
		}
	}
	
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class CurveEvaluation : IEvaluation, IHasExpression {
		
		private CurveEvaluationType typeField;
		
		private string expressionField;
		
		private string descriptionField;
		
		private string nameField;
		
		private bool plotField;
		
		private bool plotFieldSpecified;
		public CurveEvaluation() {
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public CurveEvaluationType Type
		{
			get
			{
				return this.typeField;
			}
			set
			{
				this.typeField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Expression
		{
			get
			{
				return this.expressionField;
			}
			set
			{
				this.expressionField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Description
		{
			get
			{
				return this.descriptionField;
			}
			set
			{
				this.descriptionField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Name
		{
			get
			{
				return this.nameField;
			}
			set
			{
				this.nameField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool Plot
		{
			get
			{
				return this.plotField;
			}
			set
			{
				this.plotField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool PlotSpecified
		{
			get
			{
				return this.plotFieldSpecified;
			}
			set
			{
				this.plotFieldSpecified = value;
			}
		}
		
		private NumericalFormatting numericalFormattingField;
		
		private ReportLabelRule[] sampleReportLabelField;
		
		/// <remarks/>
		public NumericalFormatting NumericalFormatting
		{
			get
			{
				return this.numericalFormattingField;
			}
			set
			{
				this.numericalFormattingField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlArrayItemAttribute("Rule", IsNullable=false)]
		public ReportLabelRule[] SampleReportLabel
		{
			get
			{
				return this.sampleReportLabelField;
			}
			set
			{
				this.sampleReportLabelField = value;
			}
		}
	}
	
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class GeneralCurveFitCalibratorsData {
		
		private string xField;
		
		private string yField;
		public GeneralCurveFitCalibratorsData() {
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string X
		{
			get
			{
				return this.xField;
			}
			set
			{
				this.xField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Y
		{
			get
			{
				return this.yField;
			}
			set
			{
				this.yField = value;
			}
		}
	}
	
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class PositionExpressionSettingsData {
		
		private PositionExpressionSettingsDataContainer[] containerField;
		public PositionExpressionSettingsData() {
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("Container")]
		public PositionExpressionSettingsDataContainer[] Container
		{
			get
			{
				return this.containerField;
			}
			set
			{
				this.containerField = value;
			}
		}

		private bool useCommonContainerField;

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool UseCommonContainer
		{
			get
			{
				return this.useCommonContainerField;
			}
			set
			{
				this.useCommonContainerField = value;
			}
		}
	}
	
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class PositionExpressionSettingsDataContainer {
		
		private PositionExpressionSettingsDataContainerExpression[] expressionField;
		
		private int numField;
		public PositionExpressionSettingsDataContainer() {
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("Expression")]
		public PositionExpressionSettingsDataContainerExpression[] Expression
		{
			get
			{
				return this.expressionField;
			}
			set
			{
				this.expressionField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public int Num
		{
			get
			{
				return this.numField;
			}
			set
			{
				this.numField = value;
			}
		}
	}
	
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class PositionExpressionSettingsDataContainerExpression {
		
		private string positionsField;
		
		private string valueField;
		public PositionExpressionSettingsDataContainerExpression() {
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Positions
		{
			get
			{
				return this.positionsField;
			}
			set
			{
				this.positionsField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlTextAttribute()]
		public string Value
		{
			get
			{
				return this.valueField;
			}
			set
			{
				this.valueField = value;
			}
		}
	}
}
