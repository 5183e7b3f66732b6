/*
 * Contract that turns one transform content item into a sequence of report contents, with a
 * calculation logger supplied.
 */
using System.Collections.Generic;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;

namespace Charting
{
    internal interface IReportContentGenerator
    {
        IEnumerable<IReportContent> GenerateReportContents(ICalculationLoggerBase logger, TransformContentItem contentItem);
    }
}
