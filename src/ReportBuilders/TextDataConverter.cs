/*
 * Turns a TextData entry into report elements: an optional title element followed by one wrapped
 * text element spanning eight merged columns. Blank or whitespace-only text yields no elements at
 * all, not even a title. The title string is prepared in place on the data before
 * CreateTitleElement builds it, and ApplyTitleCustomization gives the title the same eight-column
 * span as the text. BuildEmptyElements yields placeholders for the title id and then the text id.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Reports;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;

namespace ReportBuilders
{
    internal class TextDataConverter : ReportConverterBase<TextData>
    {
        protected override IEnumerable<BaseReportElement> BuildElements(TextData data)
        {
            if(string.IsNullOrWhiteSpace(data.Text))
            {
                return Enumerable.Empty<BaseReportElement>();
            }

            var elements = new List<BaseReportElement>();

            // A null or empty title becomes StringHolder.Value; otherwise a colon is appended, so
            // "Note" becomes "Note:".
            data.Title = string.IsNullOrEmpty(data.Title) ? StringHolder.Value : data.Title + ":";
            var titleElement = CreateTitleElement(data);
            if (titleElement != null)
            {
                elements.Add(titleElement);
            }

            // The CertificationError style forces bold even when IsBold is false.
            var isBold = data.TextStyle == ReportTextStyle.CertificationError || data.IsBold;
            var style = data.TextStyle == ReportTextStyle.None ? ReportTextStyle.None : data.TextStyle;
            elements.Add(new ReportText
            {
                Id = data.Id,
                WrapText = true,
                WrapTextSpecified = true,
                Bold = isBold,
                BoldSpecified = isBold,
                Italics = data.IsItalic,
                ItalicsSpecified = data.IsItalic,
                Style = style,
                StyleSpecified = data.TextStyle != ReportTextStyle.None,
                Text = new[] { data.Text },
                Colour = data.Color,
                MergeColumns = 8,
                MergeColumnsSpecified = true,
                RowHeight = data.SheetTextHeight,
                RowHeightSpecified = data.SheetTextHeight != 0,
                SheetName = data.SheetName
            });
            return elements;
        }

        protected override IEnumerable<EmptyReportElement> BuildEmptyElements(TextData data)
        {
            // The title placeholder comes before the text placeholder, matching the order in which
            // BuildElements emits them.
            yield return new EmptyReportElement(BuildTitleId(data));
            yield return new EmptyReportElement(data.Id);
        }

        protected override void ApplyTitleCustomization(ReportText element)
        {
            element.MergeColumns = 8;
            element.MergeColumnsSpecified = true;
        }
    }
}
