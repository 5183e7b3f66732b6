/*
 * Base for converters of runtime-generated reports. GetReportItems returns the report's elements,
 * or, when the report has errors, only its error message text in their place.
 */
using System.Collections.Generic;
using Unity;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;

namespace NormeRex.Data.ReportConverter
{
    public abstract class ReportXmlConverterBase<T> : ReportDataConverterBase<T> where T : ITableData
    {
        protected ReportXmlConverterBase(IUnityContainer container) : base(container)
        {
        }

        protected static IEnumerable<BaseReportElement> GetReportItems(RuntimeGeneratedElementBase report)
        {
            return !report.ContainsErrors ? report.ReportElements : new List<BaseReportElement> { report.ErrorMessageText };
        }
    }
}
