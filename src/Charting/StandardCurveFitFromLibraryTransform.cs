/*
 * Loads a stored calibration curve from the curve library and turns each used sample's input
 * readings into values read off that curve through the fit's CalculateX. ValidateSettings must run
 * first: it loads CurveSetting, builds the axis titles and fills in default axis types. Execute
 * then obtains a fit object, computes the output matrix, clones report elements from the curve's
 * own stored report, and publishes output variables and properties. It also appends chart series
 * that CreateAnalysisControl later assembles into a scatter chart. Flag labels for skipped or
 * failed positions are gathered in a dictionary that each Execute call rebuilds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NormeRex.Analysis.Core.Helpers;
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.Analysis.Transforms;
using NormeRex.CurveFits.Data;
using static NormeRex.CurveFits.Data.CurveFitData;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Saam;

namespace Charting
{
	internal sealed class StandardCurveFitFromLibraryTransform : NormeRex.Analysis.Transforms.TransformBase
	{
		/// <summary>
		/// Colour and name of the series that AddStandardSeries builds from the curve's average
		/// points.
		/// </summary>
		private const string AverageSeriesColour = "Pink";
		private const string AverageSeriesName = "Library Average";
		/// <summary>
		/// Fallbacks that AddStandardSeries uses when the curve has no standard sample colour or
		/// name of its own.
		/// </summary>
		private const string DefaultStandardColour = "Red";
		private const string DefaultStandardName = "Library Standard";
		/// <summary>
		/// CreatePoint rounds both coordinates to this many decimals.
		/// </summary>
		private const int PointValueDecimals = 12;

		/// <summary>
		/// Assigned in ValidateSettings from the transform's settings item; its CurveFilePath
		/// selects the library curve.
		/// </summary>
		private TransformSettingsStandardCurveFitFromLibrary _transformSettings;

		/// <summary>
		/// Curve loaded from the library in ValidateSettings; almost every later method reads it,
		/// so ValidateSettings has to succeed before Execute or CreateAnalysisControl runs.
		/// </summary>
		private Curve _curveSetting;

		/// <summary>
		/// Fit object set in Execute; CalculateConcentrations inverts readings through it and
		/// CreateFitLineSeries draws it.
		/// </summary>
		private NormeRex.PlugIns.Fitting.ITransformCurveFit _transformCurveFit;

		/// <summary>
		/// Axis titles are computed once in InitializeAxisTitles and only read by
		/// CreateAnalysisControl.
		/// </summary>
		private string _xAxisTitle;

		private string _yAxisTitle;

		/// <summary>
		/// Stays null until the first BuildAnalysisControlSeries call, which sets it to a list,
		/// possibly empty, that is never rebuilt afterwards.
		/// </summary>
		private List<ChartTypeContent> _descriptions;

		/// <summary>
		/// Keys are position ids and values are invariant flag labels; it is cleared at the start
		/// of each Execute and returned by reference as customFlagLabels.
		/// </summary>
		private readonly Dictionary<string, string> _customFlagLabels = new();
		/// <summary>
		/// Series accumulate here across calls: the fit line and library series are added once,
		/// guarded by the two flags below, while sample series are appended on every
		/// BuildAnalysisControlSeries call.
		/// </summary>
		private readonly CloneableList<ChartTypeDataSeries> _series = new();

		/// <summary>
		/// Guards that keep the fit line and the library standard series from being added to Series
		/// more than once.
		/// </summary>
		private bool _analysisControlFitLineCreated;

		private bool _analysisControlStandardSeriesCreated;

		public StandardCurveFitFromLibraryTransform(Transform transform, ITransformContext transformContext)
			: base(transform, transformContext)
		{
		}

		private TransformSettingsStandardCurveFitFromLibrary TransformSettings
		{
			get
			{
				return _transformSettings;
			}
			set
			{
				_transformSettings = value;
			}
		}

		private Curve CurveSetting
		{
			get
			{
				return _curveSetting;
			}
			set
			{
				_curveSetting = value;
			}
		}

		private NormeRex.PlugIns.Fitting.ITransformCurveFit TransformCurveFit
		{
			get
			{
				return _transformCurveFit;
			}
			set
			{
				_transformCurveFit = value;
			}
		}

		private CloneableList<ChartTypeDataSeries> Series => _series;

		private List<ChartTypeContent> Descriptions
		{
			get
			{
				return _descriptions;
			}
			set
			{
				_descriptions = value;
			}
		}

		private bool AnalysisControlFitLineCreated
		{
			get
			{
				return _analysisControlFitLineCreated;
			}
			set
			{
				_analysisControlFitLineCreated = value;
			}
		}

		private bool AnalysisControlStandardSeriesCreated
		{
			get
			{
				return _analysisControlStandardSeriesCreated;
			}
			set
			{
				_analysisControlStandardSeriesCreated = value;
			}
		}

		/// <summary>
		/// The order matters: the fit must exist before concentrations are computed, and the output
		/// matrix must exist before the chart series that pair input with output values are built.
		/// Only the first input matrix is used.
		/// </summary>
		protected override IEnumerable<IMatrix<double>> Execute(IReadOnlyList<IMatrix<double>> inputMatrices, out IEnumerable<IReportContent> reportContent, out Dictionary<string, string> customFlagLabels)
		{
			_customFlagLabels.Clear();

			// Forces the curve's transform type to StandardCurveFit before fitting, whatever value
			// the stored curve carries.
			CurveSetting.TransformSettings.TransformType = ClassName.StandardCurveFit;

			CurveTransformFitter curveTransformFitter = new(base.AnalysisContext, base.TransformContext.TransformCurveFitFactory, base.TransformLogger);

			TransformCurveFit = curveTransformFitter.FitTransformCurve(CurveSetting, base.ZContainerIndex, base.ZTransformIndex);

			// The as-cast yields null if the first input is not a one-dimensional matrix.
			List<IMatrix<double>> outputMatrices = new()
			{
				CalculateOutputMatrix(inputMatrices[0] as Matrix1D<double>)
			};

			customFlagLabels = _customFlagLabels;

			var allReportContent = GetReportContent();
			// CreateReportElement returns null for unsupported items and ToReportContent maps null
			// to null, so those entries are dropped here.
			reportContent = (from content in allReportContent
				where content != null
				select content).ToList();

			AddTransformOutputs();

			// GetChartReportContent is lazy and is only enumerated inside InitializeDescriptions,
			// the first time Descriptions is null.
			BuildAnalysisControlSeries(inputMatrices[0] as Matrix1D<double>, outputMatrices[0] as Matrix1D<double>, GetChartReportContent());

			return outputMatrices;
		}

		/// <summary>
		/// Every transform output variable stored with the curve becomes an analysis variable and
		/// is logged. The fit method and weight method properties are added even when there are no
		/// variables.
		/// </summary>
		private void AddTransformOutputs()
		{
			CurveVariable[] outputVariables = CurveSetting.TransformOutputVariables;
			// A null or empty variable array skips only the variable block.
			if (outputVariables?.Any() == true)
			{
				ICalculationLoggerBase tovLog = base.TransformLogger.Write("TOVs", CalculationLogLevel.Detailed);
				CurveVariable[] variables = CurveSetting.TransformOutputVariables;
				for (int i = 0; i < variables.Length; i++)
				{
					CurveVariable variable = variables[i];
					AnalysisVariable analysisVariable = base.TovBuilder.Build(variable.ReferenceName, variable.Value, null);
					base.AnalysisOutputs.AddVariable(analysisVariable);
					ICalculationLoggerBase variableLog = tovLog.Write($"{analysisVariable.ReferenceName} = {analysisVariable.Value}", CalculationLogLevel.Detailed);
				}
			}
			base.AnalysisOutputs.TransformProperties.Add(CreateFitMethodProperty());
			base.AnalysisOutputs.TransformProperties.Add(CreateWeightMethodProperty());
		}

		/// <summary>
		/// The transform, container and output matrix indices are zero-based and are stored
		/// one-based, so transform index 0 is written as 1.
		/// </summary>
		private TransformProperty CreateFitMethodProperty()
		{
			return new TransformProperty(base.ZTransformIndex + 1, base.ZContainerIndex + 1, base.OutputMatrices.First().ZIndex + 1, "FitMethodStr", CurveSetting.TransformSettings.FactoryFitMethod);
		}

		private TransformProperty CreateWeightMethodProperty()
		{
			return new TransformProperty(base.ZTransformIndex + 1, base.ZContainerIndex + 1, base.OutputMatrices.First().ZIndex + 1, "WeightMethodStr", CurveSetting.TransformSettings.FactoryWeightMethod);
		}

		private IMatrix<double> CalculateOutputMatrix(Matrix1D<double> inputMatrix)
		{
			return CalculateConcentrations(inputMatrix);
		}

		/// <summary>
		/// A position counts as usable only when it has points and neither it nor its first point
		/// is flagged. A null first point makes the comparison with false fail, so such a position
		/// is rejected.
		/// </summary>
		private bool IsValidPosition(Position1D<double> position)
		{
			if (position.HasPoints)
			{
				return !position.IsFlagged && position.FirstOrDefault()?.IsFlagged == false;
			}
			return false;
		}

		/// <summary>
		/// Handles only used samples whose type is in UsedTypes. Positions that fail
		/// IsValidPosition get a flag label, and the remaining positions are converted through
		/// CalculateX, either once per sample from their mean or once per replicate. Input flags
		/// are copied onto the output at the end.
		/// </summary>
		private Matrix1D<double> CalculateConcentrations(Matrix1D<double> inputMatrix)
		{
			// The output matrix is created from the input; output positions that are not assigned
			// below keep whatever the factory produced.
			Matrix1D<double> outputMatrix = base.GetOutputMatrixFactory().Create<Matrix1D<double>>(inputMatrix);
			bool anyFailed = false;
			bool anySucceeded = false;
			foreach (SampleInfo sample in base.SampleGroups.Where((SampleInfo candidate) =>
				candidate.IsUsed && UsedTypes.Contains(candidate.TypeId)))
			{
				base.CurrentLog = GetSampleLog(sample);
				// Layout positions are zero-based matrix indices, while GetPositionId takes a
				// one-based number, so index 0 is looked up as position 1.
				List<int> allPositions = base.LayoutDetails.Positions(base.ZLayoutContainerIndex, sample).ToList();

				List<int> validPositions = (from position in allPositions
					where IsValidPosition(inputMatrix[position])
					select position).ToList();
				List<string> validPositionIds = (from position in validPositions
					select base.LayoutDetails.GetPositionId((uint)(position + 1))).ToList();
				string positionsText = string.Join(", ", validPositionIds);
				ICalculationLoggerBase positionsLog = base.CurrentLog.Write("Positions: " + positionsText, CalculationLogLevel.Detailed);

				// Positions of this sample that failed validation; each one is labelled with the
				// output matrix's flag label, translated to its invariant form.
				List<int> invalidPositions = (from position in allPositions
					where !validPositions.Contains(position)
					select position).ToList();
				if (invalidPositions.Count > 0)
				{
					string flagLabel = ExpressionHelper.TranslateFromCurrentToInvariant(base.OutputMatrices.First().FlagLabel);
					invalidPositions.ForEach(delegate(int position)
					{
						_customFlagLabels.Add(LayoutDetails.GetPositionId((uint)(position + 1)), flagLabel);
					});
				}

				// When every position of the sample is invalid, nothing is calculated for it.
				if (invalidPositions.Count != allPositions.Count)
				{
					// Average mode: the mean of the valid values is converted once and the result
					// is written to every valid position. For readings 0.2 and 0.4,
					// CalculateX(0.3) is stored at both positions.
					if (CurveSetting.TransformSettings.CalculateFrom == CurveTransformSettingsCalculateFrom.Average)
					{
						List<double> values = MatrixHelpers.GetValuesByPositions(inputMatrix, validPositions, false).ToList();
						ICalculationLoggerBase valuesLog = base.CurrentLog.Write("Values: " + string.Join(", ", values), CalculationLogLevel.Detailed);
						// Defensive check: values comes from validPositions, which is non-empty
						// whenever this branch is reached.
						if (values.Count != 0)
						{
							double average = values.Average();
							ICalculationLoggerBase averageLog = base.CurrentLog.Write($"Values average: {average}", CalculationLogLevel.Detailed);
							PredictResult predictResult = TransformCurveFit.CalculateX(average);
							if (predictResult.Success)
							{
								anySucceeded = true;
								ICalculationLoggerBase resultLog = base.CurrentLog.Write($"Result: {predictResult.Result}", CalculationLogLevel.Detailed);
								MatrixHelpers.SetValueByPositions(outputMatrix, validPositions, predictResult.Result, false, true);
							}
							else
							{
								anyFailed = true;
								ICalculationLoggerBase failureLog = base.CurrentLog.Write("Evaluation has failed. All sample replicates are flagged", CalculationLogLevel.Detailed);
								string failureFlagLabel = ExpressionHelper.TranslateFromCurrentToInvariant(base.OutputMatrices.First().FlagLabel);
								// A failure adds labels only when the translated label is
								// non-blank, while the invalid-position path above adds them
								// regardless.
								if (!string.IsNullOrWhiteSpace(failureFlagLabel))
								{
									validPositionIds.ForEach(delegate(string positionId)
									{
										_customFlagLabels.Add(positionId, failureFlagLabel);
									});
								}
							}
						}
					}
					else
					{
						// Replicate mode: each valid position is converted on its own, so one
						// replicate outside the curve's range fails without affecting the others.
						foreach (int position in validPositions)
						{
							string positionId = base.LayoutDetails.GetPositionId((uint)(position + 1));
							// IsValidPosition guaranteed points, so First() has an element to
							// return here.
							double inputValue = inputMatrix[position].First().Value;
							PredictResult predictResult = TransformCurveFit.CalculateX(inputValue);
							if (predictResult.Success)
							{
								anySucceeded = true;
								ICalculationLoggerBase resultLog = base.CurrentLog.Write($"Position '{positionId}' input value = {inputValue}, calculated result = {predictResult.Result}", CalculationLogLevel.Detailed);
								outputMatrix[position] = new Position1D<double>(predictResult.Result);
							}
							else
							{
								anyFailed = true;
								ICalculationLoggerBase failureLog = base.CurrentLog.Write("Position '" + positionId + "' calculation failed. Output position is flagged", CalculationLogLevel.Detailed);
								string failureFlagLabel = ExpressionHelper.TranslateFromCurrentToInvariant(base.OutputMatrices.First().FlagLabel);
								if (!string.IsNullOrWhiteSpace(failureFlagLabel))
								{
									_customFlagLabels.Add(positionId, failureFlagLabel);
								}
							}
						}
					}
				}
			}
			// The warning appears only for a mix of outcomes. When all conversions fail, or all
			// succeed, no message is shown.
			if (anyFailed && anySucceeded)
			{
				ShowSaam(MtaKnownNotifications.StandardCurveFitSampleOutsideOfTheRange, "Some of the samples are outside of the quantification range of the curve (i.e. their concentrations cannot be calculated from the curve). These samples have been flagged.", NormeRex.PlugIns.Saam.SaamMessageType.Warning);
			}
			// Copies input flags onto the output for every index, including positions that belong
			// to no used sample.
			for (int index = 0; index < inputMatrix.Count; index++)
			{
				if (inputMatrix[index].IsFlagged)
				{
					outputMatrix[index].IsFlagged = true;
				}
			}
			return outputMatrix;
		}

		/// <summary>
		/// Produces one entry per content item configured on the transform, with null for items
		/// that cannot be produced; Execute drops those.
		/// </summary>
		protected override IEnumerable<IReportContent> GetReportContent()
		{
			return EnumerateReportElements().Select(ToReportContent);
		}

		/// <summary>
		/// Yields nothing when the transform has no report content or no items.
		/// </summary>
		private IEnumerable<BaseReportElementWithId> EnumerateReportElements()
		{
			if (base.Transform.ReportContent?.Item != null)
			{
				TransformContentItem[] items = base.Transform.ReportContent.Item;
				for (int i = 0; i < items.Length; i++)
				{
					TransformContentItem item = items[i];
					yield return CreateReportElement(item);
				}
			}
		}

		/// <summary>
		/// Only table, chart and equation items are handled; any other type yields null.
		/// </summary>
		private BaseReportElementWithId CreateReportElement(TransformContentItem item)
		{
			return item.Type switch
			{
				TransformContentItemType.Table => CreateTable(item), 
				TransformContentItemType.Chart => CreateChart(item), 
				TransformContentItemType.Equation => CreateEquation(item), 
				_ => null, 
			};
		}

		/// <summary>
		/// Unit text in the chart's first axis title is swapped only when both the transform and
		/// the curve define units.
		/// </summary>
		private BaseReportElementWithId CreateChart(TransformContentItem item)
		{
			ReportChart chart = GetChart(item.Id, "Chart");
			if (chart != null && !string.IsNullOrEmpty(base.Transform.Settings.Units) && !string.IsNullOrEmpty(CurveSetting.TransformSettings.Units))
			{
				ReplaceChartUnits(chart);
			}
			return chart;
		}

		/// <summary>
		/// Names are matched exactly. An unknown table name returns null without logging, unlike
		/// equations, which log an error.
		/// </summary>
		private GroupTable CreateTable(TransformContentItem item)
		{
			string name = item.Name;
			if (name == "GoodnessMeasuresTable")
			{
				return GetTable(item.Id, "GoodnessMeasuresTable");
			}
			if (name == "CoefficientsTable")
			{
				return GetTable(item.Id, "CoefficientsTable");
			}
			if (name == "CurveDataTable")
			{
				GroupTable curveDataTable = GetTable(item.Id, "CurveDataTable");
				if (curveDataTable != null && !string.IsNullOrEmpty(base.Transform.Settings.Units) && !string.IsNullOrEmpty(CurveSetting.TransformSettings.Units))
				{
					ReplaceHeaderUnits(curveDataTable);
				}
				return curveDataTable;
			}
			if (name == "FitEvaluationTable")
			{
				GroupTable fitEvaluationTable = GetTable(item.Id, "FitEvaluationTable");
				if (fitEvaluationTable != null && !string.IsNullOrEmpty(base.Transform.Settings.Units) && !string.IsNullOrEmpty(CurveSetting.TransformSettings.Units))
				{
					ReplaceRowUnits(fitEvaluationTable);
				}
				return fitEvaluationTable;
			}
			if (name == "BestFitResultsTable")
			{
				return GetTable(item.Id, "BestFitResultsTable");
			}
			return null;
		}

		/// <summary>
		/// Replaces the curve's unit in parentheses with the transform's unit in the first axis
		/// title: with curve units ng/mL and transform units pg/mL, "Conc (ng/mL)" becomes "Conc
		/// (pg/mL)".
		/// </summary>
		private void ReplaceChartUnits(ReportChart chart)
		{
			chart.Axis[0].Title = chart.Axis[0].Title.Replace("(" + CurveSetting.TransformSettings.Units + ")", "(" + base.Transform.Settings.Units + ")");
		}

		/// <summary>
		/// Only the first text of each row's first cell is rewritten; rows whose first cell is
		/// missing or empty are left unchanged.
		/// </summary>
		private void ReplaceRowUnits(GroupTable table)
		{
			TableRow[] rows = table.Row;
			for (int i = 0; i < rows.Length; i++)
			{
				TableRow tableRow = rows[i];
				string firstCellText = tableRow.Col.FirstOrDefault()?.Text[0];
				if (!string.IsNullOrEmpty(firstCellText))
				{
					tableRow.Col[0].Text[0] = tableRow.Col[0]?.Text[0].Replace("(" + CurveSetting.TransformSettings.Units + ")", "(" + base.Transform.Settings.Units + ")");
				}
			}
		}

		/// <summary>
		/// Applies the same parenthesised unit swap to every header cell.
		/// </summary>
		private void ReplaceHeaderUnits(GroupTable table)
		{
			TableHeaderCell[] headerCells = table.Header.Col;
			for (int i = 0; i < headerCells.Length; i++)
			{
				TableHeaderCell tableHeaderCell = headerCells[i];
				tableHeaderCell.Value = tableHeaderCell.Value.Replace("(" + CurveSetting.TransformSettings.Units + ")", "(" + base.Transform.Settings.Units + ")");
			}
		}

		/// <summary>
		/// Four equation names are supported; any other name is logged as an error and yields null.
		/// </summary>
		private ReportEquation CreateEquation(TransformContentItem item)
		{
			return item.Name switch
			{
				"FitEquation" => GetEquation(item.Id, "FitEquation"), 
				"FitEquationWithValues" => GetEquation(item.Id, "FitEquationWithValues"), 
				"FitEquationInverse" => GetEquation(item.Id, "FitEquationInverse"), 
				"FitEquationInverseWithValues" => GetEquation(item.Id, "FitEquationInverseWithValues"), 
				_ => CreateUnsupportedEquation(item.Name), 
			};
		}

		private ReportEquation CreateUnsupportedEquation(string name)
		{
			return LogUnsupported<ReportEquation>("Equation", name);
		}

		/// <summary>
		/// Writes an error-level log entry and always returns null, so the caller treats the
		/// element as absent.
		/// </summary>
		private T LogUnsupported<T>(string elementKind, string name) where T : BaseReportElementWithId
		{
			ICalculationLoggerBase errorLog = base.TransformLogger.Write($"{elementKind} of type {name} is not supported.", CalculationLogLevel.Error);
			return null;
		}

		private GroupTable GetTable(string id, string idSubstring, Curve curve = null)
		{
			return GetReportElement<GroupTable>(id, idSubstring, curve);
		}

		private ReportEquation GetEquation(string id, string idSubstring, Curve curve = null)
		{
			return GetReportElement<ReportEquation>(id, idSubstring, curve);
		}

		private ReportChart GetChart(string id, string idSubstring, Curve curve = null)
		{
			return GetReportElement<ReportChart>(id, idSubstring, curve);
		}

		/// <summary>
		/// Takes the first element of type T in the curve's stored report whose Id contains
		/// idSubstring, clones it, and gives the clone the caller's id. A missing curve report or
		/// no match gives null.
		/// </summary>
		private T GetReportElement<T>(string id, string idSubstring, Curve curve = null) where T : BaseReportElementWithId
		{
			if (curve == null)
			{
				curve = CurveSetting;
			}
			T element = curve.ReportContent?.Items?.OfType<T>().FirstOrDefault((T candidate) => candidate.Id.Contains(idSubstring));
			T clone = CloneReportElement(element);
			if (clone != null)
			{
				clone.Id = id;
			}
			return clone;
		}

		/// <summary>
		/// Only charts, tables and equations are cloned; any other type, and a null element (which
		/// no is-check matches), gives default(T).
		/// </summary>
		private T CloneReportElement<T>(T element) where T : BaseReportElementWithId
		{
			T result;
			if (!(element is ReportChart) && !(element is GroupTable) && !(element is ReportEquation))
			{
				result = default(T);
			}
			else
			{
				result = ModelSerializer.Clone(element, false);
			}
			return result;
		}

		/// <summary>
		/// Wraps an element with its id for the report; null stays null so that callers can filter
		/// it out.
		/// </summary>
		private ReportElementWithIdContent ToReportContent(BaseReportElementWithId element)
		{
			if (element == null)
			{
				return null;
			}
			return new ReportElementWithIdContent
			{
				ReportElement = element,
				ID = element.Id
			};
		}

		private IEnumerable<IReportContent> GetChartReportContent()
		{
			return from element in EnumerateChartReportElements()
				select ToReportContent(element);
		}

		/// <summary>
		/// A fixed set of five elements under fixed ids; the equations are passed on unchanged,
		/// while the tables are adjusted for display in the chart.
		/// </summary>
		private IEnumerable<BaseReportElementWithId> EnumerateChartReportElements()
		{
			yield return GetEquation("FitEquationWithValues1", "FitEquationWithValues");

			yield return GetEquation("FitEquationInverseWithValues1", "FitEquationInverseWithValues");

			yield return CreateFitEvaluationTable();

			yield return CreateCoefficientTable();

			yield return CreateGoodnessTable();
		}

		/// <summary>
		/// The fit evaluation table is floated, centred, and has its row units swapped.
		/// </summary>
		private GroupTable CreateFitEvaluationTable()
		{
			GroupTable table = GetTable("FitEvaluationTable1", "FitEvaluationTable");
			if (table == null)
			{
				return null;
			}
			SetFloat(table);
			SetAlignment(table, BaseReportElementWithIdElementAlignment.Center);
			ReplaceTableUnits(table);
			return table;
		}

		private GroupTable CreateCoefficientTable()
		{
			GroupTable table = GetTable("CoefficientTable1", "CoefficientsTable");
			if (table == null)
			{
				return null;
			}
			SetFloat(table);
			return table;
		}

		private GroupTable CreateGoodnessTable()
		{
			GroupTable table = GetTable("GoodnessTable1", "GoodnessMeasuresTable");
			if (table == null)
			{
				return null;
			}
			SetFloat(table);
			return table;
		}

		/// <summary>
		/// The assignment expression sets FloatSpecified to true and then sets Float to that same
		/// true.
		/// </summary>
		private void SetFloat(BaseReportElementWithId element)
		{
			element.Float = (element.FloatSpecified = true);
		}

		private void SetAlignment(BaseReportElementWithId element, BaseReportElementWithIdElementAlignment alignment)
		{
			element.ElementAlignmentSpecified = true;
			element.ElementAlignment = alignment;
		}

		/// <summary>
		/// Swaps row units only when both the transform and the curve define units, the same
		/// condition CreateTable checks.
		/// </summary>
		private void ReplaceTableUnits(GroupTable table)
		{
			if (!string.IsNullOrEmpty(base.Transform.Settings.Units) && !string.IsNullOrEmpty(CurveSetting.TransformSettings.Units))
			{
				ReplaceRowUnits(table);
			}
		}

		/// <summary>
		/// Checks the settings type, then asks the curve library for the curve at CurveFilePath. A
		/// non-empty message from TryGetCurve means failure, and that message is returned. On
		/// success, missing axis types default to a logarithmic X axis and a linear Y axis.
		/// </summary>
		protected override bool ValidateSettings(out string errorMessage)
		{
			if (!base.ValidateSettingsOfType<TransformSettingsStandardCurveFitFromLibrary>(out errorMessage))
			{
				return false;
			}
			TransformSettings = base.Transform.Settings?.Item as TransformSettingsStandardCurveFitFromLibrary;
			errorMessage = base.AnalysisDependencies.CurveLibrary.TryGetCurve(TransformSettings.CurveFilePath, out NormeRex.PlugIns.Interfaces.ICurveReference result);
			if (!string.IsNullOrEmpty(errorMessage))
			{
				return false;
			}
			CurveSetting = result.GetCurve();
			InitializeAxisTitles(CurveSetting);
			if (!CurveSetting.TransformSettings.XAxisTypeSpecified)
			{
				CurveSetting.TransformSettings.XAxisType = CurveLibraryChartAxisType.Logarithmic;
			}
			if (!CurveSetting.TransformSettings.YAxisTypeSpecified)
			{
				CurveSetting.TransformSettings.YAxisType = CurveLibraryChartAxisType.Linear;
			}
			return true;
		}

		/// <summary>
		/// Empty titles default to "X" and "Y". The transform's units are appended to the X title
		/// in preference to the curve's units: title "Concentration", no transform units and curve
		/// units "U/L" give "Concentration (U/L)". Macros are then resolved against the container
		/// index, or replaced with empty values when plex containers are not used.
		/// </summary>
		private void InitializeAxisTitles(Curve curve)
		{
			_xAxisTitle = curve.TransformSettings.XAxisTitle;
			_yAxisTitle = curve.TransformSettings.YAxisTitle;
			if (string.IsNullOrEmpty(_xAxisTitle))
			{
				_xAxisTitle = "X";
			}
			if (string.IsNullOrEmpty(_yAxisTitle))
			{
				_yAxisTitle = "Y";
			}
			if (!string.IsNullOrEmpty(base.Transform.Settings?.Units))
			{
				_xAxisTitle = $"{_xAxisTitle} ({base.Transform.Settings?.Units})";
			}
			else if (!string.IsNullOrEmpty(curve.TransformSettings.Units))
			{
				_xAxisTitle = $"{_xAxisTitle} ({curve.TransformSettings.Units})";
			}
			if (base.UsePlexContainers)
			{
				_xAxisTitle = ReportElementMacrosHelper.ApplyMacros(_xAxisTitle, base.ZContainerIndex);
				_yAxisTitle = ReportElementMacrosHelper.ApplyMacros(_yAxisTitle, base.ZContainerIndex);
			}
			else
			{
				_xAxisTitle = ReportElementMacrosHelper.ApplyEmptyMacros(_xAxisTitle);
				_yAxisTitle = ReportElementMacrosHelper.ApplyEmptyMacros(_yAxisTitle);
			}
		}

		/// <summary>
		/// Shows the fit method's display name, falling back to the factory fit method, and "None"
		/// when no weight method is set.
		/// </summary>
		protected override IEnumerable<string> EnumerateTransformSettings()
		{
			string fitMethodDisplayName = (string.IsNullOrEmpty(CurveSetting.TransformSettings.FitMethodDisplayName) ? CurveSetting.TransformSettings.FactoryFitMethod : CurveSetting.TransformSettings.FitMethodDisplayName);
			yield return "Fit Method: " + fitMethodDisplayName;
			string weightMethodText = ((!string.IsNullOrEmpty(CurveSetting.TransformSettings.FactoryWeightMethod)) ? ("Weight method: " + CurveSetting.TransformSettings.FactoryWeightMethod) : "Weight method: None");
			yield return weightMethodText;
		}

		/// <summary>
		/// The Specified flags control which values are emitted. AllowFlagging is marked specified
		/// only when flagging is off, MatrixIndex only when flagging is on, and ContainerIndex only
		/// when flagging is on and the index is above 1, so a container index of 1 is never
		/// written.
		/// </summary>
		private void AddSeries(ChartTypeDataSeriesPoint[] points, string colour, string name, Marker marker, bool isInputField = false, int matrixIndex = 1, int containerIndex = 1, ChartTypeDataSeriesType seriesType = ChartTypeDataSeriesType.General, bool hidden = true, bool allowFlagging = true)
		{
			ChartTypeDataSeriesAppearance appearance = new()
			{
				Marker = marker,
				MarkerSpecified = true,
				MarkerColour = colour
			};
			Series.Add(new ChartTypeDataSeries
			{
				AllowFlagging = allowFlagging,
				AllowFlaggingSpecified = !allowFlagging,
				Name = name,
				Type = seriesType,
				Hidden = hidden,
				HiddenSpecified = true,
				Appearance = appearance,
				Point = points,
				IsInputField = isInputField,
				ContainerIndex = containerIndex,
				ContainerIndexSpecified = (allowFlagging && containerIndex > 1),
				MatrixIndex = matrixIndex,
				MatrixIndexSpecified = allowFlagging
			});
		}

		/// <summary>
		/// Returns null until some series exist. The first series whose type is not the default is
		/// made visible. An axis is linear only when the curve says Linear and logarithmic
		/// otherwise. The chart receives a cloned array of the accumulated series.
		/// </summary>
		public override AnalysisControl CreateAnalysisControl(string id)
		{
			if (Series.Count == 0)
			{
				return null;
			}
			Series.First(series => series.Type != default(ChartTypeDataSeriesType)).Hidden = false;
			ChartType chart = new()
			{
				Id = id,
				Type = ChartTypeType.ScatterXY,
				LegendPosition = Position.Bottom,
				LegendPositionSpecified = true,
				FitLine = new ChartTypeFitLine
				{
					Type = ChartTypeFitLineType.Curve
				},
				Axis = new ChartTypeAxis[2]
				{
					CreateAxis(ChartTypeAxisID.X, (CurveSetting.TransformSettings.XAxisType == CurveLibraryChartAxisType.Linear) ? ChartTypeAxisType.Lin : ChartTypeAxisType.Log, _xAxisTitle),
					CreateAxis(ChartTypeAxisID.Y, (CurveSetting.TransformSettings.YAxisType == CurveLibraryChartAxisType.Linear) ? ChartTypeAxisType.Lin : ChartTypeAxisType.Log, _yAxisTitle)
				},
				Data = new ChartTypeData
				{
					Series = Series.GetClonedArray()
				}
			};
			// Descriptions are attached only when InitializeDescriptions found text content.
			if (Descriptions != null && Descriptions.Count > 0)
			{
				chart.Description = Descriptions.ToArray();
			}
			return new AnalysisControl
			{
				Chart = chart
			};
		}

		private ChartTypeAxis CreateAxis(ChartTypeAxisID axisId, ChartTypeAxisType axisType, string title)
		{
			return new ChartTypeAxis
			{
				Id = axisId,
				Type = axisType,
				Title = title
			};
		}

		/// <summary>
		/// The fit line is built over the X range spanned by the curve's stored points.
		/// </summary>
		private ChartTypeDataSeries CreateFitLineSeries()
		{
			CurveFitProperties curveFitProperties = new(CurveSetting.TransformSettings);
			SegmentRange standardRange = GetStandardRange();
			CurveChartSeriesBuilder seriesBuilder = new(curveFitProperties, standardRange, CurveSetting.TransformSettings, null);
			return seriesBuilder.BuildTypedSeries(TransformCurveFit, null, null);
		}

		/// <summary>
		/// Returns the smallest and largest X among the curve's points; with no points, Min and Max
		/// on the empty list throw InvalidOperationException.
		/// </summary>
		private SegmentRange GetStandardRange()
		{
			IReadOnlyList<CurveFitDataPoint> curvePoints = CurveExtensions2.ToCurveFitPoints(CurveSetting);
			double minX = curvePoints.Min((CurveFitDataPoint point) => point.X);
			double maxX = curvePoints.Max((CurveFitDataPoint point) => point.X);
			return new SegmentRange(minX, maxX);
		}

		/// <summary>
		/// Adds the fit line and library series once, then one series per sample type of all used
		/// samples, not just the UsedTypes filter applied in CalculateConcentrations. Each point
		/// plots the output value as X against the input value as Y.
		/// </summary>
		private void BuildAnalysisControlSeries(Matrix1D<double> inputMatrix, Matrix1D<double> outputMatrix, IEnumerable<IReportContent> chartReportContent)
		{
			InitializeDescriptions(chartReportContent);
			if (!AnalysisControlFitLineCreated)
			{
				Series.Add(CreateFitLineSeries());
				AnalysisControlFitLineCreated = true;
			}
			if (!AnalysisControlStandardSeriesCreated)
			{
				AddStandardSeries();
				AnalysisControlStandardSeriesCreated = true;
			}
			List<SampleInfo> usedSamples = LayoutDetailsExtensions.SampleGroups(base.LayoutDetails, base.ZLayoutContainerIndex).Where((SampleInfo sample) => sample.IsUsed).ToList();
			string containerName = GetContainerName(base.ZContainerIndex);
			using IEnumerator<IGrouping<int, SampleInfo>> enumerator = usedSamples.GroupBy((SampleInfo sample) => sample.TypeId).GetEnumerator();
			while (enumerator.MoveNext())
			{
				IGrouping<int, SampleInfo> sampleGroup = enumerator.Current;
				List<ChartTypeDataSeriesPoint> points = new List<ChartTypeDataSeriesPoint>(sampleGroup.Count());
				foreach (SampleInfo sample in sampleGroup)
				{
					string sampleName = GetSampleName(sample);
					List<int> positions = base.LayoutDetails.Positions(base.ZLayoutContainerIndex, sample).ToList();
					// Average mode: every valid output position holds the same averaged result, so
					// the first one gives X, and Y is the mean of the unflagged input values. The
					// point id is the zero-based indices joined by commas.
					if (CurveSetting.TransformSettings.CalculateFrom == CurveTransformSettingsCalculateFrom.Average)
					{
						string positionsText = string.Join(",", positions);
						List<Position1D<double>> outputPositions = (from position in (from index in positions
								select outputMatrix[index]).Where(delegate(Position1D<double> candidate)
							{
								if (candidate.HasPoints)
								{
									return !candidate.IsFlagged;
								}
								return false;
							})
						select position).ToList();
						List<Position1D<double>> inputPositions = (from position in (from index in positions
								select inputMatrix[index]).Where(delegate(Position1D<double> candidate)
							{
								if (candidate.HasPoints)
								{
									return !candidate.IsFlagged;
								}
								return false;
							})
						select position).ToList();
						// A point is added only if the first unflagged output has an unflagged
						// value and at least one input first point has a value or is flagged.
						if (outputPositions.Any() && inputPositions.Any() && outputPositions[0].FirstOrDefault()?.HasValue == true && outputPositions[0].FirstOrDefault()?.IsFlagged == false && (from position in inputPositions
							select position.First()).Any((Point1D<double> point) => point.HasValue || point.IsFlagged))
						{
							string label = $"{sampleName} [{containerName}] = ({base.FormatValueAsOutputMatrix(outputPositions[0].FirstOrDefault().Value)},{base.FormatValueAsInputMatrix(inputPositions.Average((Position1D<double> position) => position.FirstOrDefault().Value))})";
							points.Add(CreatePoint(outputPositions[0].FirstOrDefault().Value, inputPositions.Average((Position1D<double> position) => position.FirstOrDefault().Value), positionsText, label, base.ZContainerIndex + 1));
						}
					}
					else
					{
						// The replicate number advances only for plotted positions, while count
						// includes every position: with three positions and the second one
						// excluded, the labels read "replicate 1 of 3" and "replicate 2 of 3".
						int replicate = 1;
						int count = positions.Count;
						foreach (int item in positions)
						{
							Position1D<double> outputPosition = outputMatrix[item];
							Position1D<double> inputPosition = inputMatrix[item];
							if (outputPosition.HasPoints && !outputPosition.IsFlagged && outputPosition.FirstOrDefault()?.HasValue == true && outputPosition.FirstOrDefault()?.IsFlagged == false)
							{
								string positionId = base.LayoutDetails.GetPositionId((uint)(item + 1));
								string label = $"{sampleName} ({containerName}, {positionId} replicate {replicate++} of {count}) = ({base.FormatValueAsOutputMatrix(outputPosition.FirstOrDefault().Value)},{base.FormatValueAsInputMatrix(inputPosition.FirstOrDefault().Value)})";
								// The point id is the zero-based matrix index written in invariant
								// culture.
								points.Add(CreatePoint(outputPosition.FirstOrDefault().Value, inputPosition.FirstOrDefault().Value, item.ToString(CultureInfo.InvariantCulture), label, base.ZContainerIndex + 1));
							}
						}
					}
				}
				// Sample types whose groups produced no points add no series.
				SampleType sampleType = base.LayoutDetails.SampleTypes.First((SampleType type) => type.Id == sampleGroup.Key);
				if (!points.Any())
				{
					continue;
				}
				string seriesName = sampleType.Name;
				AddSeries(points.ToArray(), sampleType.Colour, seriesName, Marker.Square, base.IsInputMatrixFieldType, base.InputMatrix.ZIndex + 1, base.ZContainerIndex + 1);
			}
		}

		/// <summary>
		/// Runs only once; later calls keep the first result. Only ReportText elements are turned
		/// into a report, and an empty report leaves the list empty.
		/// </summary>
		private void InitializeDescriptions(IEnumerable<IReportContent> chartReportContent)
		{
			if (Descriptions != null)
			{
				return;
			}
			List<ChartTypeContent> list = new List<ChartTypeContent>();
			IEnumerable<IReportContent> source = from content in chartReportContent
				where (content as ReportElementWithIdContent)?.ReportElement is ReportText
				select content;
			if (source.Any())
			{
				Report report = base.ConvertToReport(base.TransformLogger, source);
				if (report != null && report.Items.Length != 0)
				{
					list.Add(new ChartTypeContent
					{
						Report = report
					});
				}
			}
			Descriptions = list;
		}

		/// <summary>
		/// Rounding to PointValueDecimals turns 0.1234567890123456 into 0.123456789012. The point's
		/// container index is always marked as specified.
		/// </summary>
		private ChartTypeDataSeriesPoint CreatePoint(double x, double y, string id, string label, int containerIndex)
		{
			return new ChartTypeDataSeriesPoint
			{
				X = Math.Round(x, PointValueDecimals),
				Y = Math.Round(y, PointValueDecimals),
				Id = id,
				Label = label,
				ContainerIndex = containerIndex,
				ContainerIndexSpecified = true
			};
		}

		/// <summary>
		/// The standard series comes from the curve's points and the average series from its
		/// average points, with null treated as empty. A custom standard name gets the prefix
		/// "Library ", so "Std" becomes "Library Std". Both series are visible, do not allow
		/// flagging, and are skipped when they have no points.
		/// </summary>
		private void AddStandardSeries()
		{
			IReadOnlyList<CurveFitDataPoint> curvePoints = CurveExtensions2.ToCurveFitPoints(CurveSetting);
			IReadOnlyList<CurveFitDataPoint> averagePoints = CurveExtensions2.ToAverageCurveFitPoints(CurveSetting) ?? Array.Empty<CurveFitDataPoint>();
			string standardColour = (string.IsNullOrEmpty(CurveSetting.TransformSettings.StandardSampleColour) ? DefaultStandardColour : CurveSetting.TransformSettings.StandardSampleColour);
			string standardSampleName = (string.IsNullOrEmpty(CurveSetting.TransformSettings.StandardSampleName) ? DefaultStandardName : ("Library " + CurveSetting.TransformSettings.StandardSampleName));
			ChartTypeDataSeriesPoint[] standardPoints = (from point in curvePoints
				select new ChartTypeDataSeriesPoint
				{
					X = point.X,
					Y = point.Y,
					Id = (standardSampleName ?? ""),
					Label = (standardSampleName ?? ""),
					ContainerIndexSpecified = false
				}).ToArray();
			ChartTypeDataSeriesPoint[] averageSeriesPoints = (from point in averagePoints
				select new ChartTypeDataSeriesPoint
				{
					X = point.X,
					Y = point.Y,
					Id = $"AverageFor{standardSampleName}",
					Label = $"Average for {standardSampleName}",
					ContainerIndexSpecified = false
				}).ToArray();
			if (standardPoints.Any())
			{
				AddSeries(standardPoints, standardColour, standardSampleName, Marker.Square, base.IsInputMatrixFieldType, base.InputMatrix.ZIndex + 1, 1, ChartTypeDataSeriesType.General, hidden: false, allowFlagging: false);
			}
			if (averageSeriesPoints.Any())
			{
				AddSeries(averageSeriesPoints, AverageSeriesColour, AverageSeriesName, Marker.Triangle, base.IsInputMatrixFieldType, 1, 1, ChartTypeDataSeriesType.General, hidden: false, allowFlagging: false);
			}
		}
	}
}
