/*
 * Chart axis subclass that yields no report elements, so only the inherited statistics and
 * out-of-range indexes are of use.
 */
using System.Collections.Generic;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.QualityControl.Reports;

namespace Charts
{
    internal class ObservationTableGenerator : ChartAxisInfo
    {
        protected internal ObservationTableGenerator(ObservationSet parameters) : base(parameters)
        {
        }

        public override IEnumerable<BaseReportElement> GetReportElements(ReportStyle reportStyle)
        {
            // Produces an empty sequence for every report style.
            yield break;
        }
    }
}
