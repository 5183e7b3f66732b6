/*
 * Base for curve fit chart generators that share chart, evaluation point and description building.
 * The constructor gets the transform data from the derived class, sets up an
 * EvaluationPointValidator with the x axis bounds and a transform description, and defers
 * computing evaluation points until they are first read. GenerateAnalysisChart assembles a
 * ChartType from series that derived classes supply, for example those from
 * CreateAnalysisChartEvaluationSeries. CreateAnalysisChartDescription runs a fixed list of
 * description items through ReportGenerators, aligns tables that follow equations, and converts
 * the result into a Report. Most helpers read only the first ITransformData, and ReportGenerators
 * must be set before a description is generated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Core.Fitting;
using NormeRex.Analysis.Core.Generators;
using NormeRex.Analysis.Core.Helpers;
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.Analysis.SampleTable;
using NormeRex.CurveFits.Data;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Fitting;
using NormeRex.PlugIns.SampleData;
using NormeRex.PlugIns.TransformDataCaching;

namespace NormeRex.Analysis.Core.TransformContentGeneration.Generators.Charts
{
    /// <summary>
    /// Generic chart data, header and footer generation class intended to provide user with a common layer of functionality applicable for any curve fit chart, like EC50. 
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal abstract class CurveChartContentGenerator<T> : ChartContentGenerator<T>
    {
        /// <summary>
        /// Lazy, so the evaluation points are filtered and validated only once, on first access to
        /// EvaluationPoints.
        /// </summary>
        private readonly Lazy<IReadOnlyList<EvaluationPoint>> _evaluationPoints;

        protected abstract string DefaultFitEvaluationTableName { get; }
        private EvaluationPointValidator EvaluationPointValidator { get; }
        protected IReadOnlyList<ITransformData> TransformData { get; }

        protected IReadOnlyList<EvaluationPoint> EvaluationPoints => _evaluationPoints.Value;

        /// <summary>
        /// Looked up by item type in GenerateReport with the indexer, so it needs entries for
        /// Notification and TableOrChart, the types used by GetAnalysisChartDescriptionItems, or a
        /// KeyNotFoundException is thrown.
        /// </summary>
        public IReadOnlyDictionary<TransformContentItemType, IReportContentGenerator> ReportGenerators { get; set; }

        protected CurveChartContentGenerator(TransformReportGeneratorContext<T> context, int zContainerIndex, ChartAxisData chartAxisData)
            : base(context, zContainerIndex, chartAxisData)
        {
            // Set before the lazy evaluation points are created, because GetEvaluationPointsToPlot
            // reads TransformData.First().
            TransformData = GetTransformData();

			// Only the x bounds are given to the validator.
			var chartBounds = new NormeRex.Analysis.Core.Generators.CurveOverlayGenerators.ChartBounds { XBounds = XAxisBounds };

			EvaluationPointValidator = new EvaluationPointValidator(ChartAxisData, chartBounds, Context.AnalysisDependencies.SaamService);
			// Produces text such as "transform 2. <name>" for ZTransformIndex 1, with a container
			// suffix in some cases; see GetContextDescription.
			EvaluationPointValidator.SetSourceDescription(GetContextDescription());
			
            _evaluationPoints = new Lazy<IReadOnlyList<EvaluationPoint>>(
                () => GetEvaluationPointsToPlot().ToArray()
                );
        }

        protected abstract IReadOnlyList<ITransformData> GetTransformData();

        protected FitLineFactory GetFitLineFactory()
        {
            // Fit info comes from the first transform data; First throws if GetTransformData
            // returned an empty list.
            var fitInfo = TransformData.First().TransformCurveFit.FitInfo;
            var fitProperties = new FitProperties(fitInfo, XyAxisTransformIsLog);
            return new FitLineFactory(fitProperties, XAxisBounds, ChartAxisData, fitInfo.FitMethodDisplayName);
        }

        protected bool IsFirstActiveContainer()
        {
            // Compares with the first entry of ActiveContainerIndices; First throws if that
            // collection is empty.
            return ZContainerIndex == Context.ActiveContainerIndices.First();
        }

        /// <summary>
        /// Task executor for for ChartType generation task
        /// </summary>
        protected ChartType GenerateAnalysisChart(string id, Position legendPosition, CloneableList<ChartTypeDataSeries> series)
        {
            // Resolved once and used for both axes and for the final customization step.
            var chartCustomizations = ResolveChartCustomization();

            var chart = new ChartType
            {
                Id = id,
                Type = ChartTypeType.Spline,
                LegendPosition = legendPosition,
                LegendPositionSpecified = true,
                FitLine = new ChartTypeFitLine { Type = ChartTypeFitLineType.LinearRegression },
                Axis = new[] 
                { 
                    CurveFitHelper.CreateChartTypeAxis(ChartAxisData.XAxisType == ChartAxisType.linear ? ChartTypeAxisType.x : ChartTypeAxisType.xLog,
                        ChartType, ChartAxisData.XAxisTitle, chartCustomizations, false, Context.TransformName, Context.ZTransformIndex + 1),
                    CurveFitHelper.CreateChartTypeAxis(ChartAxisData.YAxisType == ChartAxisType.linear ? ChartTypeAxisType.x : ChartTypeAxisType.xLog,
                        ChartType, ChartAxisData.YAxisTitle, chartCustomizations, true, Context.TransformName, Context.ZTransformIndex + 1)
                },
                Data = new ChartTypeData { Series = series.GetClonedArray() },
                CustomizableChartType = ChartType,
                CustomizableChartTypeSpecified = (uint)ChartType != 0,
            };

            // Runs after construction because it works on the finished chart object.
            CurveFitHelper.AddChartTypeCustomization(chart, chartCustomizations, Context.TransformName, Context.ZTransformIndex + 1);

            return chart;
        }

        protected IEnumerable<ChartTypeDataSeries> CreateAnalysisChartEvaluationSeries()
        {
            // Yields one scatter series per plotted evaluation point, each holding exactly that
            // point with a diamond marker and flagging turned off.
            foreach (var point in EvaluationPoints)
            {
                var appearanceData = new ChartTypeDataSeriesAppearance
                {
                    Marker = Marker.diamond,
                    MarkerSpecified = true,
                    MarkerColour = DefaultChartAppearanceColor,
                    LineColour = DefaultChartAppearanceColor,
                    LineShow = true,
                    LineShowSpecified = true
                };

                var series = new ChartTypeDataSeries
                {
                    AllowFlagging = false,
                    AllowFlaggingSpecified = true,
                    Name = point.Name,
                    Type = ChartTypeDataSeriesType.Scatter,
                    Hidden = false,
                    HiddenSpecified = true,
                    Appearance = appearanceData,
                    Point = new[]
                    {
                        new ChartTypeDataSeriesPoint
                        {
                            X = point.X,
                            Y = point.Y
                        }
                    }
                };
                yield return series;
            }
        }

        protected List<ChartTypeContent> CreateAnalysisChartDescription(ICalculationLoggerBase logger)
        {
            var contentDescriptor = GetReportContentForDescription(logger);
            var chartContents = new List<ChartTypeContent>();

            var reportContent = contentDescriptor.Where(x => x != null).ToArray();

            // With no fit equation and no overlay content, an empty list is returned and nothing
            // is logged or converted.
            if (!reportContent.Any())
            {
                return chartContents; //in the case when we do not have fit equation and no overlay options have been selected by user (head/shoulder test, for example)            
            }

            var reportFromDescription = ConvertChartDescriptionItems(logger, reportContent);

            // The null-conditional makes a null report act like one with no items; either way the
            // list stays empty, and otherwise it holds exactly one content.
            if (reportFromDescription?.Items.Length > 0)
            {
                chartContents.Add(new ChartTypeContent { Report = reportFromDescription });
            }

            return chartContents;
        }

        private IEnumerable<EvaluationPoint> GetEvaluationPointsToPlot()
        {
            // Only the first transform data's evaluation results are considered.
            foreach (var resultPerTransform in TransformData.First().CurveEvaluationResults)
            {
                string result;
                string otherDirection;
                string type;

                // Only yFromx and xFromy results can be plotted; backCalculatedYFromx and any
                // other type are skipped here.
                switch (resultPerTransform.CurveEvaluation.Type)
                {
                    case CurveEvaluationType.yFromx:
                        type = "y";
                        otherDirection = "x";
                        break;

                    case CurveEvaluationType.xFromy:
                        type = "x";
                        otherDirection = "y";
                        break;

                    default:
                        continue;
                }

                // Failed evaluations are skipped, so GetEvaluationPointResult below only formats
                // successful ones.
                if (resultPerTransform.IsSuccessful == false)
                {
                    continue;
                }

                result = GetEvaluationPointResult(resultPerTransform);

                // For xFromy the input is a y value, so X is the calculated value and Y the input;
                // for yFromx it is the other way round. An xFromy input of 50 with a formatted
                // result "1.23" gives the label "x at (y = 50) = 1.23". The series name falls back
                // to "Calculated point" when the evaluation has no name.
                var point = resultPerTransform.CurveEvaluation.Type == CurveEvaluationType.xFromy
                    ? new EvaluationPoint(
                        resultPerTransform.CalculatedValue,
                        resultPerTransform.InputValue,
                        $"{type} at ({otherDirection} = {resultPerTransform.InputValue}) = {result}",
                        string.IsNullOrEmpty(resultPerTransform.CurveEvaluation.Name) ? "Calculated point" : resultPerTransform.CurveEvaluation.Name)
                    : new EvaluationPoint(
                        resultPerTransform.InputValue,
                        resultPerTransform.CalculatedValue,
                        $"{type} at ({otherDirection} = {resultPerTransform.InputValue}) = {result}",
                        string.IsNullOrEmpty(resultPerTransform.CurveEvaluation.Name) ? "Calculated point" : resultPerTransform.CurveEvaluation.Name);

                // The point is built before this check, but only points marked for plotting go on
                // to validation against the chart bounds.
                if (resultPerTransform.CurveEvaluation.Plot == false)
                {
                    continue;
                }

                if (EvaluationPointValidator.ValidatePoint(resultPerTransform.CurveEvaluation, point))
                {
                    yield return point;
                }
            }
        }

        private string GetEvaluationPointResult(CurveEvaluationResult curveEvaluationResult)
        {
            if (!curveEvaluationResult.IsSuccessful)
            {
                // A failed evaluation shows its error message in place of a value.
                return curveEvaluationResult.ErrorMessage;
            }

            string result;

            // xFromy and any unlisted type are formatted as input matrix values; yFromx and
            // backCalculatedYFromx use the default format.
            switch (curveEvaluationResult.CurveEvaluation.Type)
            {
                //if user selected to evaluate the output matrix, x from y direction
                case CurveEvaluationType.xFromy:
                    result = Context.TransformMatrixData.FormatValueAsInputMatrix(curveEvaluationResult.CalculatedValue);
                    break;

                //if user selected to evaluate the input matrix, y from x direction
                case CurveEvaluationType.yFromx:
                    result = Context.TransformMatrixData.FormatValueAsDefault(curveEvaluationResult.CalculatedValue);
                    break;

                case CurveEvaluationType.backCalculatedYFromx:
                    result = Context.TransformMatrixData.FormatValueAsDefault(curveEvaluationResult.CalculatedValue);
                    break;

                default:
                    result = Context.TransformMatrixData.FormatValueAsInputMatrix(curveEvaluationResult.CalculatedValue);
                    break;
            }

            return result;
        }

        private Report ConvertChartDescriptionItems(ICalculationLoggerBase logger, IEnumerable<IReportContent> content)
        {
            // The returned log entry is passed to the conversion so that its messages are logged
            // under this transform's description step.
            var info = logger.Write("Transform '" + Context.GetTransformName() + "' analysis control description elements generation", CalculationLogLevel.Information);

            var exceptionChecker = new TransformReportItemGeneratorFactory(Context.AnalysisSessionData, Context.GeneratorContext);
            var dataToConvert = exceptionChecker.ConvertTransformContent(content, info);

            return Context.ReportConverter.Convert(dataToConvert);
        }

        private IEnumerable<IReportContent> GetReportContentForDescription(ICalculationLoggerBase logger)
        {
            var items = GetAnalysisChartDescriptionItems();
            var generatedReportContent = GenerateReport(logger, items).ToList();

            // Removes nulls left by generators in place, before the alignment pass below compares
            // neighbouring items.
            generatedReportContent.RemoveAll(x => x == null); //intentionally done this way for better performance

            // Starts at 1 so that each item can be compared with the one before it. Only a
            // SimpleCurveFitTable or EvaluationTable that comes straight after an EquationContent
            // is left aligned. For example, in [Equation, EvaluationTable, SimpleCurveFitTable]
            // only the EvaluationTable changes, because the third item follows a table, not an
            // equation.
            for (var i = 1; i < generatedReportContent.Count; i++)
            {
                if (!(generatedReportContent[i] is EquationContent) && generatedReportContent[i - 1] is EquationContent)
                {
                    if (generatedReportContent[i] is SimpleCurveFitTable content)
                    {
                        content.ElementAlignment = BaseReportElementWithIdElementAlignment.left;
                    }

                    if (generatedReportContent[i] is EvaluationTable evaluationTable)
                    {
                        evaluationTable.ElementAlignment = BaseReportElementWithIdElementAlignment.left;
                    }
                }
            }

            return generatedReportContent;
        }

        private IEnumerable<TransformContentItem> GetAnalysisChartDescriptionItems()
        {
            // The order sets the report order: both equations first, then the evaluation table,
            // whose id comes from the derived class, then the coefficients and goodness tables.
            // The alignment pass depends on the equations coming first.
            return new[]
            {
                new TransformContentItem {Id = "FitEquationWithValues1", Name = "FitEquationWithValues", Type = TransformContentItemType.Notification},
                new TransformContentItem {Id = "FitEquationInverseWithValues1", Name = "FitEquationInverseWithValues", Type = TransformContentItemType.Notification},
                new TransformContentItem {Id = DefaultFitEvaluationTableName, Name = "FitEvaluationTable", Type = TransformContentItemType.TableOrChart},
                new TransformContentItem {Id = "CoefficientTable1", Name = "CoefficientsTable", Type = TransformContentItemType.TableOrChart},
                new TransformContentItem {Id = "GoodnessTable1", Name = "GoodnessMeasuresTable", Type = TransformContentItemType.TableOrChart},
            };
        }

        /// <summary>
        /// Builds a set of points for a curve fit graph
        /// </summary>
        protected ReportChartSeries BuildReportChartSeries(string sampleName, string sampleColour, ReportChartSeriesPoint[] points)
        {
            // The series is hidden by default and uses a diamond marker in the given colour.
            return new ReportChartSeries
            {
                Type = ReportChartSeriesType.scatter,
                Hidden = true,
                HiddenSpecified = true,
                Name = sampleName,
                Point = points,
                Appearance = new ReportChartSeriesAppearance
                {
                    Marker = ReportChartSeriesAppearanceMarker.diamond,
                    MarkerSpecified = true,
                    MarkerColour = sampleColour
                }
            };
        }

        protected ReportChartSeries BuildReportChartSampleSeries(string sampleName, IReadOnlyList<NormeRex.CurveFits.Data.CurveFitData.CurveFitDataPoint> samplePoints)
        {
            return new ReportChartSeries
            {
                Type = ReportChartSeriesType.scatter,
                Hidden = true,
                HiddenSpecified = true,
                Name = sampleName,
                Point = samplePoints.Select(point => new ReportChartSeriesPoint
                {
                    X = DoubleFormattingTypes.SignificantFigures(point.X, 7),
                    Y = Math.Round(point.Y, 7)
                }).ToArray()
            };
        }

        protected IEnumerable<SampleGroupInfo> GetSampleData(int[] sampleIds)
        {
            // Skips empty or flagged groups and keeps those whose sample type id is in sampleIds;
            // an empty sampleIds array yields nothing.
            foreach (var sampleData in TransformData.First().SampleData)
            {
                if (sampleData.EmptyOrFlagged)
                {
                    continue;
                }

                if (sampleIds.Contains(sampleData.Sample.TypeId))
                {
                    yield return sampleData;
                }
            }
        }

        /// <summary>
        /// Same filtering as the overload above, but without the type id filter, so every
        /// non-empty, unflagged group is kept.
        /// </summary>
        protected IEnumerable<SampleGroupInfo> GetSampleData()
        {
            foreach (var sampleData in TransformData.First().SampleData)
            {
                if (sampleData.EmptyOrFlagged)
                {
                    continue;
                }

                yield return sampleData;
            }
        }

        protected Dictionary<int, Tuple<string, string>> GetSampleTypesColorScheme()
        {
            // Maps each sample type id to its name and colour; ToDictionary throws
            // ArgumentException if two sample types share an id.
            return Context.ProcessorData.LayoutDetails.SampleTypes.ToDictionary(x => x.Id, x => Tuple.Create(x.Name, x.Colour));
        }

        protected string GetSampleName(SampleInfo sampleInfo)
        {
            // Uses this generator's own container index.
            return GetSampleName(sampleInfo, ZContainerIndex);
        }

        protected string GetSampleName(SampleInfo sampleInfo, int zContainerIndex)
        {
            return Context.Layout.GetSampleName(sampleInfo, zContainerIndex, Context.ProcessorData.Measurements.UsePlexContainers, Context.ProcessorData.UnknownSampleNames);
        }

        private IEnumerable<IReportContent> GenerateReport(ICalculationLoggerBase logger, IEnumerable<TransformContentItem> transformReportContent)
        {
            var dataToConvert = new List<IReportContent>();

            foreach (var item in transformReportContent)
            {
                // A generator can return several contents, or nulls, for one item; they are all
                // concatenated in item order.
                var content = ReportGenerators[item.Type].Generate(logger, item);

                dataToConvert.AddRange(content);
            }

            return dataToConvert;
        }

        private string GetContextDescription()
        {
            // The container name is added only when there is more than one container and the
            // transform class is not GroupExact.
            var zContainerName = Context.ProcessorData.Containers.Count > 1 && Context.Transform.ClassName != ClassName.GroupExact
                    ? $" - {Context.ProcessorData.GetContainerName(ZContainerIndex)}"
                    : "";

            // ZTransformIndex is zero-based, so it is shown plus one.
            return $"transform {Context.ZTransformIndex + 1}. {Context.TransformName}{zContainerName}";
        }
    }
}
