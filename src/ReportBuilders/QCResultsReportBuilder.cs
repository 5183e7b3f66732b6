/*
 * Turns quality-control result data into report elements: a title, then a text cell holding a
 * placeholder token, both on the data's sheet. BuildEmptyElements yields empty elements under the
 * same two ids, the title id and the data id.
 */
using System.Collections.Generic;
using NormeRex.Analysis.Reports;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;

namespace ReportBuilders
{
    internal class QCResultsReportBuilder : ReportConverterBase<QCResultsData>
    {
        #region Methods (2)

        // Protected Methods (2) 

        protected override IEnumerable<BaseReportElement> BuildElements(QCResultsData data)
        {
            // The title is rewritten on the data object itself before CreateTitleElement reads it,
            // so an empty title becomes "Quality Control:" and "Lot 7" becomes "Lot 7:".
            data.Title = string.IsNullOrEmpty(data.Title) ? "Quality Control:" : (data.Title + ":");

            yield return CreateTitleElement(data);

            yield return new ReportText()
                             {
                                 Id = data.Id,
                                 Text = new[] { "{QCContentPlaceHolder}" },
                                 SheetName = data.SheetName,
                             };
        }

        protected override IEnumerable<EmptyReportElement> BuildEmptyElements(QCResultsData data)
        {
            yield return new EmptyReportElement(BuildTitleId(data));
            yield return new EmptyReportElement(data.Id);
        }

        #endregion Methods
    }
}
