/*
 * Routes evaluation requests through the generator context: GetEvaluator returns the analysis
 * context's evaluator, while CalculateCellValue builds a new cell evaluator context on each call,
 * gets an evaluator for the matrix and z container, and formats the sample into a cell.
 */
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Expressions;
using NormeRex.PlugIns.CalculationLogging;

namespace NormeRex.Analysis.Core.Generators
{
	public class EvaluatorFacade : IEvaluatorFacade
	{
		private IGeneratorContext GeneratorContext { get; }

		private ICalculationLoggerBase Logger { get; }
		
		public EvaluatorFacade(IGeneratorContext generatorContext, ICalculationLoggerBase logger = null)
		{
			GeneratorContext = generatorContext;
			// Logger may stay null, and it is passed as is to each cell evaluator context.
			Logger = logger;
		}

		public IContextualEvaluator GetEvaluator()
		{
			return GeneratorContext.AnalysisContext.GetEvaluator();
		}
		
		public Cell CalculateCellValue(SampleInfo sampleInfo, int zContainerNum, IMatrixFacade matrixInfo,
			XYDataDisplayType xyDataDisplayType = default(XYDataDisplayType), ScanDataDisplayType scanDataDisplayType = default(ScanDataDisplayType))
		{
			return (new NormeRex.Analysis.CellEvaluation.CellEvaluatorContext(GeneratorContext, Logger, xyDataDisplayType, scanDataDisplayType)).GetCellEvaluator(matrixInfo, zContainerNum).FormatSample(sampleInfo);
		}
	}
}
