/*
 * Converts ReportXmlData items to report elements by handing each one straight to GetReportItems,
 * inherited from ReportXmlConverterBase, with no extra processing.
 */
using System;
using System.Collections.Generic;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using Unity;

namespace NormeRex.Data.ReportConverter
{
    public class ReportXmlConverter : ReportXmlConverterBase<ReportXmlData>
    {
        public ReportXmlConverter(IUnityContainer container) : base(container)
        {
        }

        public override IEnumerable<BaseReportElement> Convert(ReportXmlData data)
        {
            return GetReportItems(data);
        }
    }
}
