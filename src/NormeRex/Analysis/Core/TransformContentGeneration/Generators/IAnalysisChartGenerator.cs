/*
 * Produces an AnalysisControl for a given id, with a calculation logger passed in.
 */
using NormeRex.Data.Xml;
using NormeRex.PlugIns.CalculationLogging;

namespace NormeRex.Analysis.Core.TransformContentGeneration.Generators
{
	internal interface IAnalysisChartGenerator
	{
		AnalysisControl Generate(ICalculationLoggerBase logger, string id);
	}
}
