/*
 * Yields no visible elements for header data and reports one empty element carrying data.Id, so
 * the header is known only by its identifier.
 */
using NormeRex.Analysis.Reports;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using System.Collections.Generic;

#line 1 "HeaderReport.sme.cs"

namespace ReportBuilders
{

    class HeaderReportBuilder : ReportConverterBase<NormeRex.Data.Report.HeaderData>
    {
        protected override IEnumerable<BaseReportElement> BuildElements(NormeRex.Data.Report.HeaderData data)
        {
            yield break;
        }
        protected override IEnumerable<EmptyReportElement> BuildEmptyElements(NormeRex.Data.Report.HeaderData data)
        {
            yield return new EmptyReportElement(data.Id);
        }
    }
}
