/*
 * Builds a notes section: a title element, then one text element holding the note, or an italic
 * placeholder when the note is blank. The title text is rewritten before the title element is
 * created. ApplyTitleCustomization gives the title the same eight merged columns as the note text.
 */
using System.Collections.Generic;

using System.Xml.Serialization;

using NormeRex.Analysis.Reports;
using D = NormeRex.Data;


namespace ReportBuilders
{
    class NoteReportBuilder : ReportConverterBase<D.Report.NoteData>
    {
        protected override IEnumerable<D.Xml.BaseReportElement> BuildElements( D.Report.NoteData data )
        {
            // This changes the caller's data object and runs only when the sequence is enumerated:
            // an empty title becomes "Notes:", and "Remarks" becomes "Remarks:".
            data.Title = string.IsNullOrEmpty( data.Title ) ? "Notes:" : data.Title + ":";

            yield return CreateTitleElement( data );

            // Text made only of whitespace counts as blank.
            bool textNotEmpty = !string.IsNullOrWhiteSpace( data.Text );

            // Blank notes get italics and no wrapping, while real text wraps. RowHeight is marked
            // as set only when it is nonzero, so zero leaves the height unset.
            yield return new D.Xml.ReportText()
            {
                Id = data.Id,

                Italics = !textNotEmpty,
                ItalicsSpecified = !textNotEmpty,

                WrapText = textNotEmpty,
                WrapTextSpecified = textNotEmpty,

                Text = !textNotEmpty ? new[] { "(No notes specified.)" } : new[] { data.Text },
                
                MergeColumns = 8,
                MergeColumnsSpecified = true,

                RowHeight = data.SheetTextHeight,
                RowHeightSpecified = data.SheetTextHeight != 0,

                SheetName = data.SheetName,
            };
        }

        protected override IEnumerable<EmptyReportElement> BuildEmptyElements( D.Report.NoteData data )
        {
            yield return new EmptyReportElement( BuildTitleId( data ) );
            yield return new EmptyReportElement( data.Id );
        }

        /// <summary>
        /// Gives the title the same eight-column width as the note text below it.
        /// </summary>
        protected override void ApplyTitleCustomization( D.Xml.ReportText xmlElement )
        {
            xmlElement.MergeColumns = 8;
            xmlElement.MergeColumnsSpecified = true;
        }
    }
}
