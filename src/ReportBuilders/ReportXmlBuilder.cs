/*
 * Builds the report elements for XML report data by handing the data straight to the inherited
 * GetReportElements.
 */
using System.Collections.Generic;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;

namespace ReportBuilders
{
    internal class ReportXmlBuilder : ReportElementConverter<ReportXmlData>
    {
        #region Methods (1)

        // Protected Methods (1) 

        protected override IEnumerable<BaseReportElement> BuildElements(ReportXmlData data)
        {
            return GetReportElements(data);
        }

        #endregion Methods
    }
}
