/*
 * Turns layout data into an optional title followed by one image element that carries the layout's
 * bitmap and vector sources under its id and sheet.
 */
using System.Collections.Generic;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using Unity;

namespace NormeRex.Data.ReportConverter
{
    public class LayoutConverter : ReportDataConverterBase<LayoutData>
    {
        public LayoutConverter(IUnityContainer container)
            : base(container)
        {
        }

        public override IEnumerable<BaseReportElement> Convert(LayoutData data)
        {
            var reportElements = new List<BaseReportElement>();

            // The title id is the layout id plus "Title"; a null result from SpecifyTitle means
            // only the image is emitted.
            var titleElement = SpecifyTitle(data.Title, data.Id + "Title", data.SheetName);
            if (titleElement != null)
            {
                reportElements.Add(titleElement);
            }

            // Both the bitmap and the vector source are copied as given.
            var reportGroupImage = new Xml.ReportImage()
            {
                Id = data.Id,
                SheetName = data.SheetName,
                SourceBitmap = data.SourceBitmap,
                SourceVector = data.SourceVector
            };
            reportElements.Add(reportGroupImage);

            return reportElements;
        }
    }
}
