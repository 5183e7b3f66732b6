/*
 * Turns ImageData into an optional title element followed by a ReportImage that references the
 * image's bitmap and vector keys, and yields nothing when there is no image.
 */
using NormeRex.Analysis.Reports;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using System.Collections.Generic;

#line 1 "ImageReport.sme.cs"

namespace ReportBuilders
{

    class ImageReportBuilder : ReportConverterBase<NormeRex.Data.Report.ImageData>
    {
        protected override IEnumerable<BaseReportElement> BuildElements(NormeRex.Data.Report.ImageData data)
        {
            // With no image, not even the title is produced.
            if(data.Image == null)
            {
                yield break;
            }
            var retVal = CreateTitleElement(data);
            // A null title is skipped, so only the image is yielded.
            if (retVal != null)
            {
                yield return retVal;
            }
            yield return new NormeRex.Data.Xml.ReportImage
            {
                Id = data.Id,
                SheetName = data.SheetName,
                SourceBitmap = data.Image.BitmapKey,
                SourceVector = data.Image.VectorKey
            };
        }
        /// <summary>
        /// Both ids are listed, title first, matching the elements BuildElements can produce.
        /// </summary>
        protected override IEnumerable<EmptyReportElement> BuildEmptyElements(NormeRex.Data.Report.ImageData data)
        {
            yield return new EmptyReportElement(BuildTitleId(data));
            yield return new EmptyReportElement(data.Id);
        }
    }

}
