/*
 * Turns a quality control section into a title and a text element on the section's sheet. The text
 * element's only content is the token "{QCContentPlaceHolder}", and no result values from data are
 * read here.
 */
using System.Collections.Generic;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using Unity;

namespace NormeRex.Data.ReportConverter
{

    public class QCContentConverter : ReportDataConverterBase<QCResultsData>
    {
        public QCContentConverter(IUnityContainer container) : base(container)
        {
        }

        public override IEnumerable<BaseReportElement> Convert(QCResultsData data)
        {
            var reportItems = new List<BaseReportElement>();
            // A missing or empty title becomes "Quality Control" and is written back into data
            // before the title element is built from it.
            data.Title = string.IsNullOrEmpty(data.Title) ? "Quality Control" : data.Title;

            var title = SpecifyTitle($"{data.Title}:", data.Id + "Title", data.SheetName);
            title.SheetName = data.SheetName;
            reportItems.Add(title);

            reportItems.Add(new ReportText
            {
                Id = data.Id,
                Text = new[] {"{QCContentPlaceHolder}"},
                SheetName = data.SheetName
            });
            return reportItems;
        }
    }
}
