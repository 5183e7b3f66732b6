/*
 * Fits a standard curve on the plate's shared StandardCurveFitData and uses it to turn the unknown
 * replicates of one input matrix into the output matrix. Perform calls ValidateSettings first,
 * because it prepares the fit and fills the fields that later steps read. After that come the fit
 * output variables, the fit evaluation table, the output matrix, report content and the series for
 * the analysis control. Plates listed in the same data's ForPlates share its flags: report
 * content, fit line, standard series and descriptions are each built only once. Unknown-sample
 * series are built for every plate.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NormeRex.Analysis.Expressions;
using NormeRex.CurveFits;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Persistence;
using NormeRex.Data.Pmc;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.Helpers;
using NormeRex.MatrixTransform.Analysis.ReportContents;
using NormeRex.MatrixTransform.Analysis.TransformData;

namespace NormeRex.MatrixTransform.Analysis.Transforms {
	public class StandardCurveFit : CurveFitTransformBase {
		/// <summary>
		/// Names matched against the Name of report content items in GetReportContent and
		/// GetEquationContent to choose which table or equation to produce.
		/// </summary>
		internal const string GoodnessMeasuresTableDefaultName = "GoodnessMeasuresTable";
		internal const string CoefficientsTableDefaultName = "CoefficientsTable";
		internal const string CurveDataTableDefaultName = "CurveDataTable";
		internal const string FitEquationTypeName = "FitEquation";
		internal const string FitEquationWithValuesTypeName = "FitEquationWithValues";
		internal const string FitEquationInverseTypeName = "FitEquationInverse";
		internal const string FitEquationInverseWithValuesTypeName = "FitEquationInverseWithValues";
		internal const string FitEvaluationTableTypeName = "FitEvaluationTable";
		internal const string BestFitResultsTableDefaultName = "BestFitResultsTable";
		internal const string CustomFitMethodDefaultName = "Custom Fit";

		/// <summary>
		/// Names of the built-in evaluation variables. A configured evaluation with the same name
		/// replaces the built-in row or variable.
		/// </summary>
		private const String LowerLimit = "LLOQ";
		private const String UpperLimit = "ULOQ";
		private const String SumSquaresReps = "SSR";
		private const String SumSquaresCurve = "SSC";

		/// <summary>
		/// ID given to the evaluation table in the description shown by the analysis control.
		/// </summary>
		public const string FitEvaluationTableDefaultId = "FitEvaluationTable1";
		/// <summary>
		/// Colour and series name of the average-per-standard series drawn by CreateStandardPoints.
		/// </summary>
		private const string AverageColour = "Pink";
		private const string AverageName = "Average";

		/// <summary>
		/// Filled by ValidateSettings from the transform settings; the other methods read these
		/// only after it has returned true.
		/// </summary>
		private MatrixTransformAnalysisTransformsTransformSettingsStandardCurveFitFitToStandard _fitToStandard;
		private int _standardType;
		private FitMethod? _fitMethod;
		private ChartAxisType _xAxisType;
		private ChartAxisType _yAxisType;
		private string _xAxisTitle;
		private string _yAxisTitle;
		/// <summary>
		/// Set by CalculateFitEvaluationTable on each call; it stays null when the table would have
		/// no rows.
		/// </summary>
		private EvaluationTable _fitEvaluationTable;

		public StandardCurveFit(MatrixTransformAnalysisTransformsTransform transform, NormeRex.Data.Layout.LayoutDetails.Layout layoutDetails) : base(transform, layoutDetails) {}

		/// <summary>
		/// Needs exactly the input accepted by ValidateMatrixCountAndType and uses only the first
		/// matrix, cast to Matrix1D&lt;double&gt;.
		/// </summary>
		public override IEnumerable<IMatrix<double>> Perform(IEnumerable<IMatrix<double>> inputMatrices, out IEnumerable<IReportContent> reportContent, out Dictionary<string, string> customFlagLabels) {
			Logger.WriteCalculationLog(String.Format("Evaluating {0} transform.", nameof(StandardCurveFit)), Analysis.Logger.AnalysisLoggerLevel.Summary);

			reportContent = Enumerable.Empty<IReportContent>();
			customFlagLabels = new Dictionary<string, string>();
			var inputMatricesList = inputMatrices.ToList();
			// Failed count or type validation yields no output matrices at all.
			if(!ValidateMatrixCountAndType(inputMatricesList))
				return Enumerable.Empty<IMatrix<double>>();

			var inputMatrix = inputMatricesList[0];

			// Invalid settings still yield one empty matrix shaped like the input, so the
			// transform keeps its single output.
			if(!ValidateSettings()) {
				IMatrix<double> emptyMatrix = ((Matrix1D<double>)inputMatrix).CloneAsEmptyMatrix();
				return new List<IMatrix<double>> { emptyMatrix };
			}

			Logger.WriteCalculationLog(String.Format("Fit Method: {0}", Data.FitSettings.FitMethodDisplayName), Analysis.Logger.AnalysisLoggerLevel.Summary);
			Logger.WriteCalculationLog(!String.IsNullOrEmpty(AnalysisControlHelper.GetWeightMethodString(Data.FitSettings.WeightMethod))
				? String.Format("Weight method: {0}", AnalysisControlHelper.GetWeightMethodString(Data.FitSettings.WeightMethod))
				: String.Format("Weight method: None"), Analysis.Logger.AnalysisLoggerLevel.Summary);

			// Fit output variables are registered against the first output matrix's index.
			var outputMatrixIndex = OutputMatrixInfo.First().Index;

			CurveFitHelper.AddTransformFitOutputVariables(Data.CurveFit, EvaluatorProvider, TransformOutputData, Logger, TransformIndex, PlateIndex, outputMatrixIndex);

			// This table is recalculated with FitEvaluationTableDefaultId inside
			// GetReportContentForDescription. Report items therefore get the cached table under
			// their own ID through GetFitEvaluationTable.
			CalculateFitEvaluationTable("fitEvaluationTable"); //<< We always refresh these.

			//  Calculate outputMatrix with unknown replicates transformed by standard curve fit equaiton.
			var outputMatrices = new List<IMatrix<double>> { CalculateOutputMatrix((Matrix1D<double>)inputMatrix) };

			// GetReportContent is an iterator. ToList runs it to the end now, so the curve data
			// table, chart ID and ReportContentWasCreated are all set before the analysis control
			// data is generated. Null entries come from unsupported equations or an empty
			// evaluation table.
			reportContent = GetReportContent().Where(x => x != null).ToList();
			customFlagLabels = CustomFlagLabels;

			GenerateDataForAnalysisControl((Matrix1D<double>)inputMatrix, outputMatrices[0] as Matrix1D<double>, GetReportContentForDescription());

			Logger.WriteCalculationLog(String.Format("Evaluation of {0} transform finished.", nameof(StandardCurveFit)), Analysis.Logger.AnalysisLoggerLevel.Summary);

			return outputMatrices;
		}

		/// <summary>
		/// Walks the configured items in order. It runs only while Data.ReportContentWasCreated is
		/// false, so only the first plate sharing the data gets content. previousItemType makes the
		/// second of two adjacent equations float. For Equation, Equation, Equation, only the
		/// second floats, because the pair resets the tracker to null. Chart items leave the
		/// tracker as it was, so in Equation, Chart, Equation the last equation also floats.
		/// </summary>
		protected override IEnumerable<IReportContent> GetReportContent() {
			if(!Data.ReportContentWasCreated)
			{
				MatrixTransformAnalysisTransformsTransformReportContentItemType? previousItemType = null;
				if(Transform.ReportContent?.Item != null)
				{
					foreach(var item in Transform.ReportContent.Item)
					{
						if(item.Type == MatrixTransformAnalysisTransformsTransformReportContentItemType.Table) {
							switch(item.Name) {
								case GoodnessMeasuresTableDefaultName:
									yield return ReportContentCreatorHelper.GetGoodnessTable(Data.CurveFit, item.Id);
									break;
								case CoefficientsTableDefaultName:
									yield return ReportContentCreatorHelper.GetCoefficientTable(Data.CurveFit, item.Id);
									break;
								case CurveDataTableDefaultName:
									// The curve data table is stored on the shared data rather
									// than yielded.
									Data.CurveDataTable = GetCurveDataTable(item.Id);
									break;
								case FitEvaluationTableTypeName:
									yield return GetFitEvaluationTable(item.Id);
									break;
								case BestFitResultsTableDefaultName:
									yield return ReportContentCreatorHelper.GetBestFitResultsTable(Data.FitSettings.BestFitSearch, Data.FitSettings.BestFitResults, item.Id);
									break;
							}
						}
						else if(item.Type == MatrixTransformAnalysisTransformsTransformReportContentItemType.Equation) {
							yield return GetEquationContent(item, previousItemType);
						}
						
						if(item.Type == MatrixTransformAnalysisTransformsTransformReportContentItemType.Chart)
							Data.ChartContentId = item.Id;
						else if(item.Type == MatrixTransformAnalysisTransformsTransformReportContentItemType.Equation && previousItemType == MatrixTransformAnalysisTransformsTransformReportContentItemType.Equation)
							previousItemType = null;
						else previousItemType = item.Type;
					}
				}
			}
			// Runs only when the enumeration reaches its end, which the ToList in Perform ensures.
			Data.ReportContentWasCreated = true;
		}

		/// <summary>
		/// Builds, in this order, the inverse equation, the equation, the evaluation table, the
		/// coefficients table and the goodness table. Nulls are removed first so that the alignment
		/// pass sees the real neighbours.
		/// </summary>
		private IEnumerable<IReportContent> GetReportContentForDescription() {
			var description = new List<IReportContent>();
			description.Add(GetEquationContentForDescription(FitEquationInverseWithValuesTypeName + "1", true));
			description.Add(GetEquationContentForDescription(FitEquationWithValuesTypeName + "1"));
			CalculateFitEvaluationTable(FitEvaluationTableDefaultId);
			description.Add(GetFitEvaluationTable(FitEvaluationTableDefaultId));
			description.Add(ReportContentCreatorHelper.GetCoefficientTable(Data.CurveFit, "CoefficientTable1"));
			description.Add(ReportContentCreatorHelper.GetGoodnessTable(Data.CurveFit, "GoodnessTable1"));

			description.RemoveAll(x => x == null);
			// A table that directly follows an equation is aligned left. In [inverse equation,
			// equation, evaluation table, coefficients, goodness], only the evaluation table
			// changes.
			for(int i = 1; i < description.Count; i++)
			{
				if(!(description[i] is EquationContent) && description[i - 1] is EquationContent)
				{
					if(description[i] is SimpleCurveFitTable) {
						(description[i] as SimpleCurveFitTable).ElementAlignment = BaseReportElementWithIdElementAlignment.left;
					}
					if(description[i] is EvaluationTable) {
						(description[i] as EvaluationTable).ElementAlignment = BaseReportElementWithIdElementAlignment.left;
					}
				}
			}

			return description;
		}

		/// <summary>
		/// Renames the single cached table, so the ID last given is the one it carries. Returns
		/// null when the last calculation produced no rows.
		/// </summary>
		private IReportContent GetFitEvaluationTable(string id, bool toRight = false) {
			if(_fitEvaluationTable != null)
				_fitEvaluationTable.ID = id;
			return _fitEvaluationTable;
		}

		/// <summary>
		/// LLOQ/ULOQ rows go in first, then the SSR/SSC variables (variables only, no rows), then
		/// the three-argument overload's rows for the configured evaluations. The configured
		/// evaluations are read from the settings, and are null when the settings are not
		/// StandardCurveFitSettings.
		/// </summary>
		private void CalculateFitEvaluationTable(string id, bool toRight = false) {
			var evaluations = (Transform.Settings?.Item as StandardCurveFitSettings)?.Evaluations;
			Logger.WriteCalculationLog("Calculation of FitEvaluationTable:", Analysis.Logger.AnalysisLoggerLevel.Summary);
			var evalTable = new EvaluationTable { ID = id };
			evalTable.TableData.IncludeDescription = true;
			evalTable.TableData.IncludeExpression = false;
			evalTable.TableData.IncludeHeader = false;
			evalTable.TableData.DescriptionColumnIsBold = true;

			AddLimitsOfQuantification(evaluations, evalTable);
			AddSumSquares(evaluations, evalTable);

			// The limits of quantification rows are already in place, so they come before the
			// configured evaluations.
			CalculateFitEvaluationTable(Data.CurveFit, evaluations, evalTable);
			if(toRight)
				evalTable.ElementAlignment = BaseReportElementWithIdElementAlignment.left;

			_fitEvaluationTable = evalTable.TableData.Rows.Count == 0 ? null : evalTable;
		}

		/// <summary>
		/// Descriptions act as keys: a point whose Description is already listed is dropped.
		/// </summary>
		internal override void AddEvaluationPointToPlot(EvaluationPoint evalPoint) {
			if (Data.EvaluationPoints.All(p => p.Description != evalPoint.Description))
				Data.EvaluationPoints.Add(evalPoint);
		}

		/// <summary>
		/// ContainerNum is one-based. An average fit uses the first plate in ForPlates, otherwise
		/// the plate the curve came from. For example, ForPlates {2, 3} with an average fit gives
		/// 3.
		/// </summary>
		protected override Evaluator GetEvaluatorWithParameter() {
			var evaluator = GetEvaluator();
			evaluator.EvaluationContext.ContainerNum = Data.CurveFitType == StandardCurveFitData.CurveFitDataType.Average ? Data.ForPlates.First() + 1 : Data.UsedCurvePlate + 1;
			return evaluator;
		}

		/// <summary>
		/// Sum-of-squares values are exposed only as evaluation variables, so expressions can use
		/// them without a table row.
		/// </summary>
		private void AddSumSquares(CurveFitEvaluationsEvaluation[] evaluations, EvaluationTable evalTable) {

			if(evaluations == null || evaluations.All(x => x.Name != SumSquaresReps))
			{
				AddEvaluationVariable(SumSquaresReps, Data.SumSquaresReps);
			}

			if(evaluations == null || evaluations.All(x => x.Name != SumSquaresCurve))
			{
				AddEvaluationVariable(SumSquaresCurve, Data.SumSquaresCurve);
			}
		}

		/// <summary>
		/// Singlet data has no replicate spread, so it gets no LLOQ or ULOQ. Otherwise each limit
		/// adds a row with units and a variable, unless a configured evaluation already uses that
		/// name.
		/// </summary>
		private void AddLimitsOfQuantification(CurveFitEvaluationsEvaluation[] evaluations, EvaluationTable evalTable) {
			if(Data.IsSinglet)
				return;

			if(evaluations == null || evaluations.All(x => x.Name != LowerLimit)) {
				evalTable.TableData.Rows.Add(new EvaluationTableData.Row {Description = "LLOQ " + GetUnits(), Result = FormatValueAsDefault(Data.LLOQ)});
				AddEvaluationVariable(LowerLimit, Data.LLOQ);
			}

			if(evaluations == null || evaluations.All(x => x.Name != UpperLimit)) {
				evalTable.TableData.Rows.Add(new EvaluationTableData.Row {Description = "ULOQ " + GetUnits(), Result = FormatValueAsDefault(Data.ULOQ)});
				AddEvaluationVariable(UpperLimit, Data.ULOQ);
			}
		}

		/// <summary>
		/// Returns null when no fit method was used. Only the plain and inverse equation types are
		/// produced here, whatever the id says.
		/// </summary>
		private IReportContent GetEquationContentForDescription(string id, bool isInverse = false) {
			if(!_fitMethod.HasValue)
				return null;
			var eq = new EquationContent(id, Data.CurveFit, isInverse ? EquationType.FitEquationInverse : EquationType.FitEquation, _fitMethod.Value);
			
			return eq;
		}

		/// <summary>
		/// Returns null both when there is no fit method and for unsupported names. The latter is
		/// also written to the error and calculation logs. Any equation that directly follows
		/// another equation floats beside it.
		/// </summary>
		private IReportContent GetEquationContent(MatrixTransformAnalysisTransformsTransformReportContentItem contentItem, MatrixTransformAnalysisTransformsTransformReportContentItemType? prevItemType) {
			if(!_fitMethod.HasValue)
				return null;
			EquationType equationType;
			switch(contentItem.Name) {
				case FitEquationTypeName:
					equationType = EquationType.FitEquation;
					break;
				case FitEquationWithValuesTypeName:
					equationType = EquationType.FitEquationWithValues;
					break;
				case FitEquationInverseTypeName:
					equationType = EquationType.FitEquationInverse;
					break;
				case FitEquationInverseWithValuesTypeName:
					equationType = EquationType.FitEquationInverseWithValues;
					break;
				default:
					WriteToErrorAndCalculationLog(String.Format("Equation of type {0} is not supported.", contentItem.Name));
					return null;
			}
			var eq = new EquationContent(contentItem.Id, Data.CurveFit, equationType, _fitMethod.Value);
			if(prevItemType.HasValue && prevItemType.Value == MatrixTransformAnalysisTransformsTransformReportContentItemType.Equation)
				eq.Float = true;
			return eq;
		}

		/// <summary>
		/// Plate IDs are included for non-singlet data that is calculated from replicates or spans
		/// several plates. The plate list is the sorted, distinct containers of every standard
		/// position.
		/// </summary>
		private CurveDataTable GetCurveDataTable(string contentItemId) {
			var includePlateId = !Data.IsSinglet && (CalculateFrom == CurveFitCalculateFrom.Replicates || Data.ForPlates.Count > 1);
			var curveTable = new CurveDataTable(_fitToStandard == MatrixTransformAnalysisTransformsTransformSettingsStandardCurveFitFitToStandard.Average,
				CalculateFrom == CurveFitCalculateFrom.Replicates, includePlateId, !IsRack, GetUnits(), true)
			{ID = contentItemId};

			var sampleGroupRows = Data.StandardData.SelectMany(scf => scf.Data, (scf, pos) => new {scf, pos});
			var plates = sampleGroupRows.OrderBy(a => a.pos.Container).Select(a => a.pos.Container).Distinct().ToList();
			curveTable.PlateIds.AddRange(plates);

			foreach(var sample in Data.StandardData)
			{
				curveTable.Calibrator.Add(new CurveDataTable.SampleInfo(GetSampleName(new SampleInfo(sample.TypeId, sample.Group)), LayoutDetails.GetSampleColor(new SampleInfo(sample.TypeId, sample.Group, null))));
				// Precision and accuracy colouring applies only to non-singlet data: it is Include
				// when the sample satisfies the rules, otherwise Exclude.
				curveTable.ColorRule.Add(Data.IsSinglet ? CurveDataTable.ColorRuleTypes.None : sample.SatisfiesPrecisionAndAccuracyRules ? CurveDataTable.ColorRuleTypes.Include : CurveDataTable.ColorRuleTypes.Exclude);
				curveTable.ShowPlateIds = Data.ForPlates.Count > 1 || Data.UsedCurvePlate != PlateIndex;

				var positions = sample.Data.Select(x => new CurveDataTable.Position(LayoutDetails.GetPositionId((uint)x.PositionIndex), x.Container)).ToList();
				curveTable.Positions.Add(positions);

				// Flagged replicates become NaN in both the raw and the calculated lists, so they
				// keep their place in the columns but carry no value.
				var dataTempRaw = sample.Data.Select(x => x.IsFlagged ? Double.NaN : x.Value).ToList();
				var dataTempCalc = sample.Data.Select(x => x.IsFlagged ? Double.NaN : x.CalcXValue).ToList();

				curveTable.AddListToValueList("IncludeTransformInput", dataTempRaw, true);
				curveTable.AddListToValueList("IncludeTransformInputAverage", sample.Average, _fitToStandard == MatrixTransformAnalysisTransformsTransformSettingsStandardCurveFitFitToStandard.Average);
				curveTable.AddListToValueList("CurveKeysColumn", sample.Concentration, true);

				// Both calls use the IncludeCalculated column. Exactly one of them has its flag
				// set: per-replicate back-calculated values for Replicates, otherwise the value
				// calculated from the average.
				curveTable.AddListToValueList("IncludeCalculated", dataTempCalc, CalculateFrom == CurveFitCalculateFrom.Replicates);
				curveTable.AddListToValueList("IncludeCalculated", sample.CalcOfAverage, CalculateFrom != CurveFitCalculateFrom.Replicates);
				curveTable.AddListToValueList("IncludeCalculatedPCV", sample.LimitPrecisionPcv, true);
				curveTable.AddListToValueList("IncludePercentAccuracy", sample.PercentageAccuracy, true);
			}
			curveTable.CalculateOtherColumns();
			return curveTable;
		}

		/// <summary>
		/// Looked up again on each access. It is null when no fit data covers PlateIndex, which
		/// ValidateSettings checks before anything else reads it.
		/// </summary>
		private StandardCurveFitData Data {
			get { return TransformData.OfType<StandardCurveFitData>().FirstOrDefault(x => x.ForPlates.Contains(PlateIndex));}
		}

		/// <summary>
		/// When the fit is not valid, an empty clone is returned instead of transformed values.
		/// </summary>
		private IMatrix<double> CalculateOutputMatrix(Matrix1D<double> matrix) {
			if(!Data.IsValid) {
				var emptyMatrix = matrix.CloneAsEmptyMatrix();
				return emptyMatrix;
			}
			return this.CalculateOutputMatrix(matrix, Data.CurveFit, Data.FitSettings);
		}

		/// <summary>
		/// The order matters. The type check and the null data check must pass before the fit is
		/// prepared, and the fit must be prepared before UsedFitMethod is read.
		/// </summary>
		private bool ValidateSettings() {
			if(!ValidateSettingsOfType<StandardCurveFitSettings>())
				return false;

			if(Data==null) {
				WriteToErrorAndCalculationLog(String.Format("{0} transform settings are not valid.", Transform.ClassName));
				return false;
			}

			// Shared data is fitted once; later plates find IsFitted already set.
			if(!Data.IsFitted)
				Data.PrepareCurveFit(TransformOutputData);

			//No user options on this page yet.
			PredictInput = MatrixTransformAnalysisTransformsTransformSettingsGeneralCurveFitPredictInput.UnknownReplicates;

			var settings = (StandardCurveFitSettings)Transform.Settings.Item;

			_fitMethod = Data.FitSettings.UsedFitMethod;
			CustomFlagsRules = settings.Flags;
			_standardType = settings.StandardType;
			CalculateFrom = settings.CalculateFrom;
			_fitToStandard = settings.FitToStandard;
			// Unset axis types fall back to a Log10 X axis and a Linear Y axis. Empty titles
			// become "X" and "Y".
			_xAxisType = settings.XAxisTypeSpecified ? settings.XAxisType : ChartAxisType.Log10; //log10 is default
			_yAxisType = settings.YAxisTypeSpecified ? settings.YAxisType : ChartAxisType.Linear;//linear is default
			_xAxisTitle = settings.XAxisTitle;
			_yAxisTitle = settings.YAxisTitle;
			//if X and Y is not set then the title should be displayed based on the axis
			if(String.IsNullOrEmpty(_xAxisTitle))
				_xAxisTitle = "X";
			if(String.IsNullOrEmpty(_yAxisTitle))
				_yAxisTitle = "Y";

			// The CSV holds the sample type IDs to show on the curve. Any type not listed is
			// hidden by IsSampleTypeHidden.
			PointsOnCurve.AddRange(NormeRex.Data.CsvFormatter.ReadCsvToInts(settings.PointsOnCurve));

			return true;
		}

		/// <summary>
		/// The descriptions, fit line and standard series are created once per shared data, guarded
		/// by its flags. The unknown sample series below are added on every call, one series per
		/// sample type, excluding the standard type and unused groups.
		/// </summary>
		private void GenerateDataForAnalysisControl(Matrix1D<double> inputMatrix, Matrix1D<double> calcMatrix, IEnumerable<IReportContent> description) {
			CreateDescription(description);

			Data.UsePlexContainers = UsePlexContainers;

			if (!Data.AnalysisControlFitLineCreated) {
				AnalysisControlHelper.CreateFitLine(Data.DataSeries, Data.CurveFit, Data.XMin, Data.XMax, _fitMethod, _xAxisType, _yAxisType, Data.XYAxisTransformIsLog, Data.FitSettings.FitMethodDisplayName, null, Data.FitSettings.WeightMethod);
				Data.AnalysisControlFitLineCreated = true;
			}

			if (!Data.AnalysisControlStandartSeriesCreated) {
				CreateStandardPoints();
				Data.AnalysisControlStandartSeriesCreated = true;
			}

			var sampleGroups =
				LayoutDetails.SampleGroups(ContainerIndex).Where(x => x.TypeId != _standardType && x.IsUsed).ToList();

			// Without a container name, a generated name plus the one-based plate number is used.
			var plateName = String.IsNullOrEmpty(ContainerName) ? String.Format("{0} {1}", ContainerNamingHelper.GetContainerName(UsePlexContainers, false), PlateIndex + 1) : ContainerName;
			Data.UsedPlateName = plateName;
			foreach(var group in sampleGroups.GroupBy(x => x.TypeId)) {
				var points = new List<ChartTypeDataSeriesPoint>();
				foreach(var sample in group)
				{
					var name = GetSampleName(sample);
					var positions = LayoutDetails.Positions(ContainerIndex, sample).ToList();

					// Average mode gives one point per sample. X is the output value at the first
					// usable position. Y is the arithmetic mean (Average) of the usable input
					// values. Inputs 10 and 12 give Y = 11.
					if(CalculateFrom == CurveFitCalculateFrom.Average) {
						var posStr = string.Join(",", positions);
						var rawValues = positions.Select(x => calcMatrix[x]).Where(x => x.HasPoints && !x.IsFlagged).ToList();
						var geometricMeanValues = positions.Select(x => inputMatrix[x]).Where(x => x.HasPoints && !x.IsFlagged && x[0].HasValue && !x[0].IsFlagged).ToList();
						if(rawValues.Any() && geometricMeanValues.Any() && rawValues.First()[0].HasValue && !rawValues.First()[0].IsFlagged) {
							if(geometricMeanValues.Select(x => x.First()).Any(x => x.HasValue || x.IsFlagged)) {
								var info = String.Format("{0} [{1}] = ({2},{3})", name, plateName, FormatValueAsOutputMatxix(rawValues.First()[0].Value), FormatValueAsInputMatxix(geometricMeanValues.Select(x => x[0].Value).Average()));
								points.Add(CreateChartTypeDataSeriesPoint(rawValues.First()[0].Value, geometricMeanValues.Select(x => x[0].Value).Average(), posStr, info, PlateIndex + 1));
							}
						}
					}
					else {
						// Replicate mode gives one point per usable position. itemPosition counts
						// only the plotted positions, while count includes all of them. With three
						// positions and the second flagged, the labels read "replicate 1 of 3" and
						// "replicate 2 of 3".
						var itemPosition = 1;
						var count = positions.Count;
						foreach(var index in positions) {
							var rawPosition = calcMatrix[index];
							var geometricMeanPosition = inputMatrix[index];
							if(rawPosition.HasPoints && !rawPosition.IsFlagged && rawPosition[0].HasValue && !rawPosition[0].IsFlagged) {
								// The index is zero-based here. Adding one matches
								// CreateStandardPoints, which passes PositionIndex to
								// GetPositionId and uses PositionIndex - 1 as the point Id.
								var posName = LayoutDetails.GetPositionId((uint)(index + 1));
								var label = CreateLabelForChartTypeDataSeriesPoint(name, plateName, posName, itemPosition++, count, FormatValueAsOutputMatxix(rawPosition[0].Value), FormatValueAsInputMatxix(geometricMeanPosition[0].Value));
								points.Add(CreateChartTypeDataSeriesPoint(rawPosition[0].Value, geometricMeanPosition[0].Value , ""+index, label, PlateIndex + 1));
							}
						}
					}
				}
				// First throws if the layout lacks the group's sample type.
				var sampleType = LayoutDetails.SampleTypes.First(x => x.Id == group.Key);
				if(points.Any()) {
					// Data spanning several plates gets a plate suffix, so each plate's series can
					// be told apart.
					var sampleName = Data.ForPlates.Count > 1 ? sampleType.Name + String.Format(" [Plate {0}]", PlateIndex + 1) : sampleType.Name;
					Data.AnalysisControlCreateSeries(points.ToArray(), sampleType.Colour, sampleName, Marker.Plus, InputMatrixIndex + 1, PlateIndex + 1, ChartTypeDataSeriesType.Scatter, IsSampleTypeHidden(sampleType.Id), true);

				}
			}
		}

		/// <summary>
		/// Coordinates are rounded to 12 decimals before being stored on the point.
		/// </summary>
		private ChartTypeDataSeriesPoint CreateChartTypeDataSeriesPoint(double x, double y, string id, string label, int uContainerIndex) {
			const int decimals = 12;
			return new ChartTypeDataSeriesPoint{X = Math.Round(x, decimals), Y = Math.Round(y, decimals), Id = id, Label = label, ContainerIndex = uContainerIndex, ContainerIndexSpecified = true};
		}

		/// <summary>
		/// Runs once per shared data. Even when nothing converts, Descriptions becomes an empty
		/// list, so later plates do not rebuild it.
		/// </summary>
		private void CreateDescription(IEnumerable<IReportContent> description) {
			if(Data.Descriptions == null) {
				var controlDescriptions = new List<ChartTypeContent>();
				var items = description.Where(x => x!=null);
				if(items.Any()) {
					Report r = ConvertToReport(items);
					if(r!=null && r.Items.Length > 0) {
						controlDescriptions.Add(new ChartTypeContent { Report = r });
					}
				}
				Data.Descriptions = controlDescriptions;
			}
		}

		/// <summary>
		/// Every unflagged replicate becomes a point at its standard's concentration. On a Log10 X
		/// axis, a standard with concentration zero or below is skipped, since its log is
		/// undefined. count rises only for plotted replicates, while all counts every replicate.
		/// </summary>
		private void CreateStandardPoints() {
			var points = new List<ChartTypeDataSeriesPoint>();
			var pointsAverage = new List<ChartTypeDataSeriesPoint>();
			foreach(var aScfSampleGroup in Data.StandardData) {
				int count = 1, all = aScfSampleGroup.Data.Count;
				foreach(var valuePos in aScfSampleGroup.Data) {
					if(_xAxisType == ChartAxisType.Log10 && aScfSampleGroup.Concentration <= 0)
						continue;
					if(!valuePos.IsFlagged) {
						var posName = LayoutDetails.GetPositionId((uint)valuePos.PositionIndex);
						var containerName = String.IsNullOrEmpty(ContainerName) ? String.Format("Plate {0}", valuePos.Container) : ContainerName;
						var point = new ChartTypeDataSeriesPoint { X = aScfSampleGroup.Concentration, Y = valuePos.Value , Id = "" + (valuePos.PositionIndex - 1)};
						point.Label = CreateLabelForChartTypeDataSeriesPoint(LayoutDetails.SampleName(new SampleInfo(aScfSampleGroup.TypeId, aScfSampleGroup.Group)), containerName, posName, count++, all, FormatValueAsOutputMatxix(aScfSampleGroup.Concentration), FormatValueAsInputMatxix(valuePos.Value));
						point.ContainerIndex = valuePos.Container;
						point.ContainerIndexSpecified = true;
						points.Add(point);
					}					
				}
				// When fitting to averages, each standard also gets one average point, with error
				// bars computed from its unflagged values.
				if(_fitToStandard == MatrixTransformAnalysisTransformsTransformSettingsStandardCurveFitFitToStandard.Average) {
					var point = new ChartTypeDataSeriesPoint {X = aScfSampleGroup.Concentration, Y = aScfSampleGroup.Average, Label = String.Format("Average for {0} = ({1},{2})", LayoutDetails.SampleName(new SampleInfo(aScfSampleGroup.TypeId, aScfSampleGroup.Group)), FormatValueAsOutputMatxix(aScfSampleGroup.Concentration), FormatValueAsInputMatxix(aScfSampleGroup.Average))};
					AddPointErrorBars(Data.ErrorBars, point, aScfSampleGroup.Data.Where(p=>!p.IsFlagged).Select(p=>p.Value).ToList());
					pointsAverage.Add(point);
				}
			}
			// Replicate points use the standard type's colour and name. Average points use the
			// fixed pink "Average" series with square markers.
			var sample = LayoutDetails.SampleTypes.First(x => x.Id == _standardType);
			if(points.Any())
				Data.AnalysisControlCreateSeries(points.ToArray(), sample.Colour, sample.Name, Marker.Plus, InputMatrixIndex + 1, 1, ChartTypeDataSeriesType.Scatter, false, true);
			if(pointsAverage.Any())
				Data.AnalysisControlCreateSeries(pointsAverage.ToArray(), AverageColour, AverageName, Marker.Square, 1, 1, ChartTypeDataSeriesType.Scatter, false, false);
		}

		/// <summary>
		/// The error is a single symmetric value. MinMax takes the larger deviation from Y: values
		/// 8, 10, 15 with Y = 11 give max(4, 3) = 4. STD needs at least two values. CV scales Y by
		/// the percent CV: Y = 50 with a CV of 10% gives 5.
		/// </summary>
		private void AddPointErrorBars(ErrorBarsType errorBars, ChartTypeDataSeriesPoint point, ICollection<double> values) {
			switch(errorBars) {
				case ErrorBarsType.None:
					break;
				case ErrorBarsType.MinMax:
					if(values.Count == 0)
						break;
					point.Error = Math.Max(values.Max() - point.Y, point.Y - values.Min());
					break;
				case ErrorBarsType.STD:
					if(values.Count < 2)
						break;
					point.Error = values.SampleStandardDeviation();
					break;
				case ErrorBarsType.SEM:
					point.Error = values.SampleStandardError();
					break;
				case ErrorBarsType.CV:
					var sampleCv = values.SamplePercentageCV()/100;
					point.Error = point.Y * sampleCv;
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// A sample type is hidden unless its ID was listed in the PointsOnCurve setting.
		/// </summary>
		private bool IsSampleTypeHidden(int id) {
			return !PointsOnCurve.Contains(id);
		}

		/// <summary>
		/// Racks omit the container part. For example: "S1 (Plate 1, A1 replicate 1 of 2) =
		/// (3.2,1500)", where the last two values are the output and input values formatted by the
		/// caller.
		/// </summary>
		public string CreateLabelForChartTypeDataSeriesPoint(string sampleName, string containerName, string posName, int positionIndex, int positionCount, string calcPos, string inPos) {
			string useContainer = IsRack ? string.Empty : string.Format("{0}, ", containerName);
			return string.Format("{0} ({1}{2} replicate {3} of {4}) = ({5},{6})", sampleName, useContainer, posName, positionIndex, positionCount, calcPos, inPos);
		}

		/// <summary>
		/// Plain holder for a plotted evaluation. AddEvaluationPointToPlot uses Description as its
		/// key against duplicates.
		/// </summary>
		internal class EvaluationPoint {
			private double _x;
			private double _y;
			private String _description;
			private String _name;

			internal double X {
				get { return _x; }
				set { _x = value; }
			}

			internal double Y {
				get { return _y; }
				set { _y = value; }
			}

			internal String Description {
				get { return _description; }
				set { _description = value; }
			}

			internal String Name {
				get { return _name; }
				set { _name = value; }
			}

			internal EvaluationPoint(double x, double y) {
				_x = x;
				_y = y;
			}

			internal EvaluationPoint(double x, double y, string description) : this(x, y){
				_description = description;
			}

			public EvaluationPoint(double x, double y, string description, string name) : this(x, y, description){
				_name = name;
			}
		}
	}
}
