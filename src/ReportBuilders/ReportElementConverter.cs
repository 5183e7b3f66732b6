/*
 * Base for converters whose table data carries runtime-generated elements: it turns such data into
 * report elements to emit and adds no empty placeholders.
 */
using NormeRex.Analysis.Reports;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;

using System.Collections.Generic;
using System.Linq;

namespace ReportBuilders
{
    internal abstract class ReportElementConverter<T> : ReportConverterBase<T> where T: ITableData
    {
        /// <summary>
        /// Errors take precedence: only the error text is returned, and null elements become an
        /// empty sequence.
        /// </summary>
        protected static IEnumerable<BaseReportElement> GetReportElements(RuntimeGeneratedElementBase runTimeMessage)
        {
            return runTimeMessage.ContainsErrors
                ? new List<BaseReportElement>() { runTimeMessage.ErrorMessageText }
                : runTimeMessage.ReportElements ?? Enumerable.Empty<BaseReportElement>();
        }

        protected override IEnumerable<EmptyReportElement> BuildEmptyElements(T tableData)
        {
            yield break;
        }
    }
}
