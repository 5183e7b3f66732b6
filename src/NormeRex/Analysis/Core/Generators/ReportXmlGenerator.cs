/*
 * Turns an XmlReport's text content into exactly one ReportXmlData item per z container, using
 * ReportXmlParser to build its elements. Empty or null content yields the empty placeholder
 * instead. A failed parse still yields an item, flagged with the parser's error message.
 */
using Charting;
using NormeRex.Analysis.Core.Generators.GeneratorBases;
using NormeRex.Analysis.Core.Helpers;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using System;
using System.Collections.Generic;
using System.Linq;
using ReportXmlParser = Charting.ReportXmlParser;

namespace NormeRex.Analysis.Core.Generators
{
    public class ReportXmlGenerator : ReportItemGeneratorBase
    {
        private readonly XmlReport _report;


        public ReportXmlGenerator(IGeneratorContext generatorContext, XmlReport reportXml)
            : base(generatorContext, reportXml, false)
        {
            if (reportXml is null)
                throw new ArgumentNullException(nameof(reportXml));
            _report = reportXml;
        }


        protected override IEnumerable<ITableData> GeneratePrivate(int zContainerNum)
        {
            ZContainerNum = zContainerNum;
            var content = _report.Content;

            // The parser is skipped here, and the placeholder from GenerateEmptyPrivate is
            // returned.
            if (string.IsNullOrEmpty(content))
            {
                LogSummary("ReportXml content is empty, report element will not be generated");
                foreach (var d in GenerateEmptyPrivate(zContainerNum))
                    yield return d;
                yield break;
            }

            // Only the sheet name gets macros expanded for this container; the title is copied as
            // is.
            var result = new ReportXmlData
            {
                Id = GetReportItemId(zContainerNum),
                SheetName = ReportElementMacrosHelper.ApplyMacros(_report.SheetName, zContainerNum),
                Title = _report.Title
            };

            if (ReportXmlParser.TryParseReport(content, out var errMsg, out var elements))
            {
                // The prefix uses the raw _report.SheetName, not the macro-expanded
                // result.SheetName.
                ReportHelpers.ApplyIdPrefix(elements, result.Id, _report.SheetName);
                result.ReportElements = elements.ToList();
                // The suffix picks singular or plural: a count of 1 logs "Generated 1 report
                // element", and 3 logs "Generated 3 report elements".
                LogSummary(string.Format("Generated {0} report element{1}", elements.Count(), (elements.Count() == 1 ? "" : "s")));
            }
            else
            {
                // ReportElements stays unset here, but the item is still yielded below.
                result.ContainsErrors = true;
                result.ErrorMessage = errMsg;
                LogError(errMsg);
            }

            yield return result;
        }

        protected override IEnumerable<ITableData> GenerateEmptyPrivate(int zContainerNum)
        {
            // The placeholder uses the same id a generated item for this container would get.
            yield return TableData.CreateEmpty<ReportXmlData>(GetReportItemId(zContainerNum));
        }
    }
}
