/*
 * Passes through the report element wrapped in each ReportElementData item, yielding exactly one
 * element per item after setting the data's sheet name on it.
 */
using System;
using System.Collections.Generic;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using Unity;

namespace NormeRex.Data.ReportConverter
{
    public class ReportElementConverter : ReportDataConverterBase<ReportElementData>
    {
        public ReportElementConverter(IUnityContainer container) : base(container)
        {
        }

        public override IEnumerable<BaseReportElement> Convert(ReportElementData data)
        {
            var rep_el = data.ReportElement;
            // This changes the shared element itself, and because of the iterator, only once the
            // result is enumerated.
            rep_el.SheetName = data.SheetName;

            yield return rep_el;
        }
    }
}
