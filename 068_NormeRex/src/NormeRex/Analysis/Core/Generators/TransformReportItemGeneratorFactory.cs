using Charting;
using NormeRex.Analysis.Core.Generators.GeneratorBases;
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.TransformDataCaching;
using NormeRex.PlugIns.TransformReportItemGeneration;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Analysis.Core.Generators
{
    /// <summary>
    /// Builds one report generator per selected report content for a single plate or container.
    /// </summary>
    public class TransformReportItemGeneratorFactory 
        : ITransformReportItemGeneratorFactory
    {
        private readonly AnalysisSessionData _analysisSessionData;
        private readonly IGeneratorContext _generatorContext;


        public TransformReportItemGeneratorFactory(AnalysisSessionData analysisSessionData, IGeneratorContext generatorContext)
        {
            if (analysisSessionData is null)
                throw new ArgumentNullException(nameof(analysisSessionData));
            _analysisSessionData = analysisSessionData;

            _generatorContext = generatorContext ?? throw new ArgumentNullException(nameof(generatorContext));
        }


        private AnalysisSessionData AnalysisSessionData
        {
            get { return _analysisSessionData; }
        }

        private IGeneratorContext GeneratorContext
        {
            get { return _generatorContext; }
        }



        /// <summary>
        /// Lazy sequence: generators are created on each enumeration, and contents with no matching
        /// generator are dropped rather than returned as null.
        /// </summary>
        public IEnumerable<ITransformContentGenerator> CreateTransformContentGenerators(IEnumerable<LinkedTransformReportContent> reportContents, int zContainerNum, ICalculationLoggerBase logger)
        {
            return reportContents.Select(c => CreateTransformContentGenerator(c, zContainerNum, logger))
                .Where(g => g != null);
        }

        ITransformContentGenerator CreateTransformContentGenerator(LinkedTransformReportContent linkedReportContent, int zContainerNum, ICalculationLoggerBase logger)
        {
            var reportContent = linkedReportContent.ReportContent;

            // A sample transform id takes precedence over the content's type, so such content
            // always gets a SampleTableReportGenerator even if it is also, for example,
            // SampleContent.
            if (reportContent.GetSampleTransformId() != null)
                return new SampleTableReportGenerator(AnalysisSessionData, GeneratorContext, logger,
                    linkedReportContent.ReportSettings, zContainerNum);
            else if (reportContent is SampleContent sampleContent)
                return new SampleTableGenerator(GeneratorContext, logger, linkedReportContent.ReportSettings,
                    sampleContent, zContainerNum);
            else if (reportContent is SimpleCurveFitTable simpleCalibrationCurveFitTable)
                return new CurveFitTableGenerator(GeneratorContext, logger, linkedReportContent.ReportSettings,
                    simpleCalibrationCurveFitTable, zContainerNum);
            else if (reportContent is ChartContent chartContent)
                return new ChartSeriesTableGenerator(GeneratorContext, logger, linkedReportContent.ReportSettings,
                    chartContent, zContainerNum);
            else if (reportContent is EvaluationTable evaluationTable)
                return new EvaluationTableReport(GeneratorContext, logger, linkedReportContent.ReportSettings,
                    evaluationTable, zContainerNum);
            else if (reportContent is ReportElementWithIdContent commonElementContent)
                return new ChartReportContent(GeneratorContext, logger, linkedReportContent.ReportSettings,
                    commonElementContent, zContainerNum);
            else if (reportContent is EquationContent equation)
                return new EquationMathMlGenerator(GeneratorContext, logger, linkedReportContent.ReportSettings,
                    equation, zContainerNum);
            else
                return null;
        }

        /// <summary>
        /// Wraps every content as included, keyed by its own ID, for callers that have no stored
        /// report settings.
        /// </summary>
        private static IEnumerable<LinkedTransformReportContent> GetReportContentInfo(IEnumerable<IReportContent> reportContent)
        {
            return reportContent.Select(c => 
                new LinkedTransformReportContent(c, new TransformContentReportContent { Include = true, ItemId = c.ID }));
        }
    }
}
