/*
 * Turns a transform content item into a sequence of report contents, with a calculation logger
 * passed in.
 */
using System.Collections.Generic;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;

namespace NormeRex.Analysis.Core.TransformContentGeneration.Generators
{
	internal interface IReportContentGenerator
	{
		IEnumerable<IReportContent> Generate(ICalculationLoggerBase logger, TransformContentItem contentItem);
	}
}
