/*
 * Turns a note into a title and one text block, each merged across 8 columns on the note's sheet.
 * A note flagged ExcludeIfEmpty whose text is blank or whitespace produces nothing. Otherwise
 * blank text is shown as an italic placeholder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using Unity;


namespace NormeRex.Data.ReportConverter
{
    public class NoteConverter : ReportDataConverterBase<NoteData>
    {
        public NoteConverter(IUnityContainer container) : base(container) { }

        public override IEnumerable<BaseReportElement> Convert(NoteData data)
        {
            if (data.ExcludeIfEmpty)
            {
                if (string.IsNullOrWhiteSpace(data.Text)){
                    return Enumerable.Empty<BaseReportElement>();
                }
            }

            var reportItems = new List<BaseReportElement>();

            // The default title is written back into data, so the caller's object keeps "Notes"
            // after conversion.
            data.Title = !string.IsNullOrEmpty(data.Title) ? data.Title : "Notes";

            var titleElem = SpecifyTitle($"{data.Title}:", data.Id + "Title", data.SheetName);
            titleElem.MergeColumns = 8; titleElem.MergeColumnsSpecified = true;
            titleElem.SheetName = data.SheetName;
            reportItems.Add(titleElem);

            // Whitespace-only text counts as empty and gets the italic placeholder, while real
            // text is wrapped. Each flag is marked specified only when it is on.
            var hasText = !string.IsNullOrWhiteSpace(data.Text); 
            // A SheetTextHeight of 0 leaves the row height unspecified.
            reportItems.Add(new ReportText
            {
                Id = data.Id,
                Italics = !hasText,
                ItalicsSpecified = !hasText,
                WrapText = hasText,
                WrapTextSpecified = hasText, 
                Text = new[] { !hasText ? "(No notes specified.)" : data.Text },
                MergeColumns = 8, MergeColumnsSpecified = true,
                RowHeight = data.SheetTextHeight, RowHeightSpecified = data.SheetTextHeight != 0,
                SheetName = data.SheetName
            });

            return reportItems;
        }
    }
}
