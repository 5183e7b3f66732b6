/*
 * Passes through the report element already held by the data, stamped with the data's sheet name,
 * and yields nothing when the data holds no element.
 */
using System.Collections.Generic;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;

namespace ReportBuilders
{
    internal class ReportElementBuilder : ReportConverterBase<ReportElementData>
    {
        #region Methods (1)

        // Protected Methods (1) 

        protected override IEnumerable<BaseReportElement> BuildElements(ReportElementData data)
        {
            var reportElement = data.ReportElement;
            if (reportElement != null)
            {
                reportElement.SheetName = data.SheetName;
                yield return reportElement;
            }
        }
        #endregion Methods
    }
}
