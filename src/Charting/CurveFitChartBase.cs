/*
 * Builds the shared parts of a scatter chart for a curve-fit transform in one Z container: the
 * chart type with its axes, single-point series for calculated curve evaluations, hidden fit and
 * marker series, and the report contents shown beside the chart. The constructor loads the
 * transform data through the abstract LoadTransformData. It then sets up a log-axis validator over
 * the axis value range, labelled with the transform and container, and defers evaluation-point
 * calculation until EvaluationPoints is first read. Most helpers read only the first transform
 * data entry, so First() throws if LoadTransformData returns an empty list. ReportGenerators must
 * be assigned before GetReportContents runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Core.Generators;
using NormeRex.Analysis.Core.Helpers;
using NormeRex.Analysis.Core.ReportContents;
using static NormeRex.CurveFits.Data.CurveFitData;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using EvaluationTable = NormeRex.Analysis.Core.ReportContents.EvaluationTable;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Fitting;
using NormeRex.PlugIns.SampleData;
using NormeRex.PlugIns.TransformDataCaching;

namespace Charting
{
	/// <summary>
	/// Derived classes supply the transform data and the id of the fit evaluation table; T is
	/// passed straight through to ChartTransformBase.
	/// </summary>
	internal abstract class CurveFitChartBase<T> : ChartTransformBase<T>
	{
		/// <summary>
		/// Built once in the constructor; only the X bounds are set, from AxisValueRange, and it
		/// decides which evaluation points are plotted.
		/// </summary>
		private readonly LogAxisValidator m_evalutaionPointValidator;

		private readonly IReadOnlyList<ITransformData> m_transformData;

		/// <summary>
		/// The lazy value is materialised with ToArray, so the results are filtered and validated
		/// once, and every later read shares that array.
		/// </summary>
		private readonly Lazy<IReadOnlyList<EvaluationPoint>> m_evaluationPoints;

		private IReadOnlyDictionary<TransformContentItemType, IReportContentGenerator> m_reportGenerators;

		/// <summary>
		/// Used as the Id of the FitEvaluationTable content item, the only item id that
		/// GetTransformContent does not fix.
		/// </summary>
		protected abstract string FitTableId
		{
			get;
		}

		private LogAxisValidator EvaluationPointValidator => m_evalutaionPointValidator;

		protected IReadOnlyList<ITransformData> TransformData => m_transformData;

		protected IReadOnlyList<EvaluationPoint> EvaluationPoints => m_evaluationPoints.Value;

		public IReadOnlyDictionary<TransformContentItemType, IReportContentGenerator> ReportGenerators
		{
			get
			{
				return m_reportGenerators;
			}
			set
			{
				m_reportGenerators = value;
			}
		}

		/// <summary>
		/// Order matters here: the data must be loaded and the validator labelled before the lazy
		/// evaluation points can be computed.
		/// </summary>
		protected CurveFitChartBase(TransformReportGenerator<T> serviceProvider, int zContainerIndex, ChartAxisTypeSettings containersAnalysisData)
			: base(serviceProvider, zContainerIndex, containersAnalysisData)
		{
			// The abstract method runs before the derived constructor's body, so an override can
			// rely only on base-class state and field initialisers.
			m_transformData = LoadTransformData();
			AxisBounds chartAxisData = new AxisBounds
			{
				XBounds = AxisValueRange
			};
			m_evalutaionPointValidator = new LogAxisValidator(ChartAxisData, chartAxisData, Context.AnalysisDependencies.SaamService);
			// The label reads like "transform 2. Linear - Plate B" and is given to the validator
			// as its source description.
			EvaluationPointValidator.SetSourceDescription(GetEvaluationGraphLabel());
			// The lambda is only stored here; GetEvaluationPoints runs on the first read of
			// EvaluationPoints.
			m_evaluationPoints = new Lazy<IReadOnlyList<EvaluationPoint>>(() => GetEvaluationPoints().ToArray());
		}

		protected abstract IReadOnlyList<ITransformData> LoadTransformData();

		/// <summary>
		/// Takes the fit info from the first transform data entry and uses its FitMethodDisplayName
		/// as the series name.
		/// </summary>
		protected CurveChartSeriesBuilder CreateFitSeriesInfo()
		{
			IFitInfo fitInfo = TransformData.First().TransformCurveFit.FitInfo;
			return new CurveChartSeriesBuilder(new CurveFitProperties(fitInfo, IsYTransformApplicable), AxisValueRange, ChartAxisData, fitInfo.FitMethodDisplayName);
		}

		protected bool IsFirstContainer()
		{
			// First() throws if there are no active container indices.
			return ZContainerIndex == Context.ActiveContainerIndices.First();
		}

		/// <summary>
		/// Builds an XY scatter chart type with a calculated fit line. Customization is applied
		/// only after the axes and series are set, so the later call sees the complete chart type.
		/// </summary>
		protected ChartType CreateChartType(string chartTypeId, Position legendPosition, CloneableList<ChartTypeDataSeries> dataSeries)
		{
			ChartCustomization chartCustomization = GetChartCustomization();
			ChartType obj = new ChartType
			{
				Id = chartTypeId,
				Type = ChartTypeType.ScatterXY,
				LegendPosition = legendPosition,
				LegendPositionSpecified = true,
				FitLine = new ChartTypeFitLine
				{
					Type = ChartTypeFitLineType.Calculated
				}
			};
			// Any axis type other than Linear maps to Log. The transform index is passed
			// one-based, and the X axis passes false where the Y axis passes true.
			ChartTypeAxis[] obj2 = new ChartTypeAxis[2]
			{
				CurveFitHelper.CreateChartTypeAxis((ChartAxisData.XAxisType == ChartAxisType.Linear) ? ChartTypeAxisType.Lin : ChartTypeAxisType.Log, ChartType, ChartAxisData.XAxisTitle, chartCustomization, false, Context.TransformDisplayName, Context.ZTransformIndex + 1),
				null
			};
			obj2[1] = CurveFitHelper.CreateChartTypeAxis((ChartAxisData.YAxisType == ChartAxisType.Linear) ? ChartTypeAxisType.Lin : ChartTypeAxisType.Log, ChartType, ChartAxisData.YAxisTitle, chartCustomization, true, Context.TransformDisplayName, Context.ZTransformIndex + 1);
			obj.Axis = obj2;
			obj.Data = new ChartTypeData
			{
				Series = dataSeries.GetClonedArray()
			};
			obj.CustomizableChartType = ChartType;
			// Following the XmlSerializer "Specified" pattern, the customizable type is emitted
			// only when it is not None.
			obj.CustomizableChartTypeSpecified = ChartType != CustomizableChartType.None;

			ChartType chartType = obj;

			CurveFitHelper.AddChartTypeCustomization(chartType, chartCustomization, Context.TransformDisplayName, Context.ZTransformIndex + 1);
			return chartType;
		}

		/// <summary>
		/// Yields one visible, non-flaggable blue triangle series per cached evaluation point, each
		/// with exactly one point; every enumeration builds new series objects.
		/// </summary>
		protected IEnumerable<ChartTypeDataSeries> GetDataSeries()
		{
			foreach (EvaluationPoint passedCurveEvaluation in EvaluationPoints)
			{
				EvaluationPoint evaluationPoint = passedCurveEvaluation;
				yield return new ChartTypeDataSeries
				{
					AllowFlagging = false,
					AllowFlaggingSpecified = true,
					Name = evaluationPoint.Name,
					Type = ChartTypeDataSeriesType.InputPoints,
					Hidden = false,
					HiddenSpecified = true,

					Appearance = new ChartTypeDataSeriesAppearance
					{
						Marker = Marker.Triangle,
						MarkerSpecified = true,
						MarkerColour = "Blue",
						LineColour = "Blue",
						LineShow = true,
						LineShowSpecified = true
					},
					Point = new[]
				   {
						new ChartTypeDataSeriesPoint
						{
							X = evaluationPoint.X,
							Y = evaluationPoint.Y
						}
					}
				};
			}
		}

		/// <summary>
		/// Returns an empty list when there is no content, and otherwise at most one
		/// ChartTypeContent. The report is left out when it is null or has no items.
		/// </summary>
		protected List<ChartTypeContent> GetReportContents(ICalculationLoggerBase logger)
		{
			IEnumerable<IReportContent> contentList = CollectReportContents(logger);
			List<ChartTypeContent> list = new List<ChartTypeContent>();
			IReportContent[] array = contentList.Where((IReportContent content) => content != null).ToArray();
			if (!array.Any())
			{
				return list;
			}

			Report report = AddReport(logger, array);
			if (report != null && report.Items.Length != 0)
			{
				list.Add(new ChartTypeContent
				{
					Report = report
				});
			}

			return list;
		}

		/// <summary>
		/// Only successful CalcY and CalcX results are used; every other evaluation type is
		/// skipped.
		/// </summary>
		private IEnumerable<EvaluationPoint> GetEvaluationPoints()
		{
			foreach (CurveEvaluationResult curveEvaluationResult in TransformData.First().CurveEvaluationResults)
			{
				CurveEvaluationResult curveEvaluationResult2 = curveEvaluationResult;
				string item;
				string item2;
				switch (curveEvaluationResult2.CurveEvaluation.Type)
				{
					case CurveEvaluationType.CalcY:
						item = "y";
						item2 = "x";
						break;
					case CurveEvaluationType.CalcX:
						item = "x";
						item2 = "y";
						break;
					default:
						continue;
				}

				if (!curveEvaluationResult2.IsSuccessful)
				{
					continue;
				}

				string item3 = GetFormattedCalculatedCurveEvaluationValue(curveEvaluationResult2);
				// For CalcY the input is X. With input 3 and result 7.2, the point is (3, 7.2) and
				// the label is "y at (x = 3) = 7.2". For CalcX the coordinates swap: input 2.5 and
				// result 10 give the point (10, 2.5) and the label "x at (y = 2.5) = 10". An empty
				// evaluation name becomes "Calculated point".
				EvaluationPoint evaluationPoint = ((curveEvaluationResult2.CurveEvaluation.Type != CurveEvaluationType.CalcX) ? new EvaluationPoint(curveEvaluationResult2.InputValue, curveEvaluationResult2.CalculatedValue, $"{item} at ({item2} = {curveEvaluationResult2.InputValue}) = {item3}", string.IsNullOrEmpty(curveEvaluationResult2.CurveEvaluation.Name) ? "Calculated point" : curveEvaluationResult2.CurveEvaluation.Name) : new EvaluationPoint(curveEvaluationResult2.CalculatedValue, curveEvaluationResult2.InputValue, $"{item} at ({item2} = {curveEvaluationResult2.InputValue}) = {item3}", string.IsNullOrEmpty(curveEvaluationResult2.CurveEvaluation.Name) ? "Calculated point" : curveEvaluationResult2.CurveEvaluation.Name));

				EvaluationPoint evaluationPoint2 = evaluationPoint;
				// Points not marked for plotting, or rejected by the axis validator, are dropped
				// after they are built.
				if (!curveEvaluationResult2.CurveEvaluation.Plot || !EvaluationPointValidator.ValidatePoint(curveEvaluationResult2.CurveEvaluation, evaluationPoint2))
				{
					continue;
				}
				yield return evaluationPoint2;
			}
		}

		/// <summary>
		/// Unsuccessful results return their error message. CalcX and AreaUnderCurve use the
		/// default format; every other type, CalcY included, uses the input matrix format.
		/// </summary>
		private string GetFormattedCalculatedCurveEvaluationValue(CurveEvaluationResult curveEvaluationResult)
		{
			if (!curveEvaluationResult.IsSuccessful)
			{
				return curveEvaluationResult.ErrorMessage;
			}

			string result;
			switch (curveEvaluationResult.CurveEvaluation.Type)
			{
				case CurveEvaluationType.CalcX:
					result = Context.TransformMatrixData.FormatValueAsDefault(curveEvaluationResult.CalculatedValue, "");
					break;
				case CurveEvaluationType.AreaUnderCurve:
					result = Context.TransformMatrixData.FormatValueAsDefault(curveEvaluationResult.CalculatedValue, "");
					break;
				default:
					result = Context.TransformMatrixData.FormatValueAsInputMatrix(curveEvaluationResult.CalculatedValue, "");
					break;
			}

			return result;
		}

		/// <summary>
		/// Writes a detailed log entry naming the transform. Its child logger is passed to the
		/// factory that turns the contents into table data, and the report converter turns that
		/// table data into the Report.
		/// </summary>
		private Report AddReport(ICalculationLoggerBase logger, IEnumerable<IReportContent> items)
		{
			ICalculationLoggerBase childLogger = logger.Write("Transform '" + Context.GetTransformLabel() + "' analysis control description elements generation", CalculationLogLevel.Detailed);
			TransformReportItemGeneratorFactory transformReportItemGeneratorFactory = new TransformReportItemGeneratorFactory(Context.AnalysisSessionData, Context.GeneratorContext);
			IEnumerable<ITableData> tableDatas = transformReportItemGeneratorFactory.ConvertTransformContent(items, childLogger);
			return Context.ReportConverter.Convert(tableDatas);
		}

		/// <summary>
		/// Generates contents for the five fixed items in order and removes nulls. It then
		/// left-aligns a SimpleCurveFitTable or EvaluationTable that directly follows an equation.
		/// </summary>
		private IEnumerable<IReportContent> CollectReportContents(ICalculationLoggerBase logger)
		{
			IEnumerable<TransformContentItem> transformContent = GetTransformContent();
			List<IReportContent> list = CreateReportContents(logger, transformContent).ToList();
			list.RemoveAll((IReportContent r) => r == null);
			// Starts at 1 because each step checks the previous item. In [Equation, Equation,
			// EvaluationTable, table], only the item at index 2 is realigned.
			for (int i = 1; i < list.Count; i++)
			{
				if (!(list[i] is EquationContent) && list[i - 1] is EquationContent)
				{
					SimpleCurveFitTable simpleCurveFitTable = list[i] as SimpleCurveFitTable;
					if (simpleCurveFitTable != null)
					{
						simpleCurveFitTable.ElementAlignment = BaseReportElementWithIdElementAlignment.Left;
					}

					EvaluationTable evaluationTable = list[i] as EvaluationTable;
					if (evaluationTable != null)
					{
						evaluationTable.ElementAlignment = BaseReportElementWithIdElementAlignment.Left;
					}
				}
			}
			return list;
		}

		/// <summary>
		/// This order sets the report order: two equations, the fit evaluation table, coefficients,
		/// then goodness measures. It therefore also decides which table follows the equations.
		/// Each call returns a new array.
		/// </summary>
		private IEnumerable<TransformContentItem> GetTransformContent()
		{
			return new TransformContentItem[5]
			{
				new TransformContentItem
				{
					Id = "FitEquationWithValues1",
					Name = "FitEquationWithValues",
					Type = TransformContentItemType.Equation
				},
				new TransformContentItem
				{
					Id = "FitEquationInverseWithValues1",
					Name = "FitEquationInverseWithValues",
					Type = TransformContentItemType.Equation
				},
				new TransformContentItem
				{
					Id = FitTableId,
					Name = "FitEvaluationTable",
					Type = TransformContentItemType.Table
				},
				new TransformContentItem
				{
					Id = "CoefficientTable1",
					Name = "CoefficientsTable",
					Type = TransformContentItemType.Table
				},
				new TransformContentItem
				{
					Id = "GoodnessTable1",
					Name = "GoodnessMeasuresTable",
					Type = TransformContentItemType.Table
				}
			};
		}

		/// <summary>
		/// A generator may return several contents for one item; they are appended in item order.
		/// </summary>
		private IEnumerable<IReportContent> CreateReportContents(ICalculationLoggerBase logger, IEnumerable<TransformContentItem> transformContentItems)
		{
			List<IReportContent> list = new List<IReportContent>();
			foreach (TransformContentItem transformContentItem in transformContentItems)
			{
				// Throws KeyNotFoundException if ReportGenerators has no generator for an item
				// type. ReportGenerators must therefore be assigned, with the
				// Equation and Table types, before report contents are
				// collected.
				IEnumerable<IReportContent> collection = ReportGenerators[transformContentItem.Type].GenerateReportContents(logger, transformContentItem);
				list.AddRange(collection);
			}
			return list;
		}

		/// <summary>
		/// Hidden XY series with circle markers in the given colour; the points array is assigned
		/// as given.
		/// </summary>
		protected ReportChartSeries CreateMarkerSeries(string seriesName, string pointColour, ReportChartSeriesPoint[] points)
		{
			return new ReportChartSeries
			{
				Type = ReportChartSeriesType.XY,
				Hidden = true,
				HiddenSpecified = true,
				Name = seriesName,
				Point = points,
				Appearance = new ReportChartSeriesAppearance
				{
					Marker = ReportChartSeriesAppearanceMarker.Circle,
					MarkerSpecified = true,
					MarkerColour = pointColour
				}
			};
		}

		/// <summary>
		/// Hidden XY series of the fit points. X goes through
		/// DoubleFormattingTypes.SignificantFigures with 7 and CultureHolder.Culture. Y uses
		/// Math.Round to 7 decimal places with midpoint-to-even rounding, so 0.123456789 becomes
		/// 0.1234568.
		/// </summary>
		protected ReportChartSeries CreateFitPointSeries(string seriesName, IReadOnlyList<CurveFitDataPoint> curveFitPoints)
		{
			ReportChartSeries reportChartSeries = new ReportChartSeries
			{
				Type = ReportChartSeriesType.XY,
				Hidden = true,
				HiddenSpecified = true,
				Name = seriesName
			};
			reportChartSeries.Point = curveFitPoints.Select((CurveFitDataPoint cf) => new ReportChartSeriesPoint
			{
				X = DoubleFormattingTypes.SignificantFigures(cf.X, 7, CultureHolder.Culture),
				Y = Math.Round(cf.Y, 7)
			}).ToArray();
			return reportChartSeries;
		}

		/// <summary>
		/// Skips empty or flagged groups and keeps those whose sample type id is in the array; a
		/// null array throws on the first unskipped group.
		/// </summary>
		protected IEnumerable<SampleGroupInfo> GetSampleGroupsByType(int[] selectedSampleTypeIds)
		{
			foreach (SampleGroupInfo sampleGroupInfo in TransformData.First().SampleData)
			{
				if (!sampleGroupInfo.EmptyOrFlagged && selectedSampleTypeIds.Contains(sampleGroupInfo.Sample.TypeId))
				{
					yield return sampleGroupInfo;
				}
			}
		}

		/// <summary>
		/// Same filter as GetSampleGroupsByType, without the sample type condition.
		/// </summary>
		protected IEnumerable<SampleGroupInfo> GetSampleGroups()
		{
			foreach (SampleGroupInfo sampleGroupInfo in TransformData.First().SampleData)
			{
				if (!sampleGroupInfo.EmptyOrFlagged)
				{
					yield return sampleGroupInfo;
				}
			}
		}

		protected Dictionary<int, Tuple<string, string>> GetSampleTypeLabels()
		{
			// Throws if two sample types share an Id.
			return Context.ProcessorData.LayoutDetails.SampleTypes.ToDictionary((SampleType t) => t.Id, (SampleType t) => new Tuple<string, string>(t.Name, t.Colour));
		}

		protected string GetSampleName(SampleInfo sample)
		{
			// Uses this chart's own Z container.
			return GetSampleName(sample, ZContainerIndex);
		}

		protected string GetSampleName(SampleInfo sample, int theZContainerIndex)
		{
			return Context.LayoutDetails.GetSampleName(sample, theZContainerIndex, Context.ProcessorData.Measurements.UsePlexContainers, Context.ProcessorData.UnknownSampleNames);
		}

		/// <summary>
		/// The container name suffix is added only when there is more than one container and the
		/// current transform is not a MultiTransform; otherwise the label ends at the display name.
		/// </summary>
		private string GetEvaluationGraphLabel()
		{
			string text = ((Context.ProcessorData.Containers.Count <= 1 || Context.CurrentTransform.ClassName == ClassName.MultiTransform) ? "" : (" - " + Context.ProcessorData.GetContainerName(ZContainerIndex)));
			return $"transform {Context.ZTransformIndex + 1}. {Context.TransformDisplayName}{text}";
		}
	}
}
