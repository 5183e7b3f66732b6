/*
 * Builds a sample table section: an optional title, the table made by SampleTableConverter, then
 * one italic, wrapped text row per note. The note rows reuse the table's id and sheet name. The
 * table's spacing after is set to zero so the notes sit directly beneath it. BuildEmptyElements
 * yields empty elements for the title id and the data id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Reports;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;

namespace ReportBuilders
{
    internal class SampleTableBuilder : ReportConverterBase<SampleTableData>
    {
        #region Methods (4)

        // Protected Methods (2) 

        protected override IEnumerable<BaseReportElement> BuildElements(SampleTableData data)
        {
            var ret = new List<BaseReportElement>();
            // Null or empty rows give an empty list, with no title either.
            if (data.Rows == null || !data.Rows.Any()) return ret;

            var title = CreateTitleElement(data);
            if (title != null)
            {
                ret.Add(title);
            }

            var converter = new SampleTableConverter(data);
            var table = converter.BuildTable();
            ret.Add(table);

            // Add footnotes directly after the table.
            if (data.HasNotes)
            {
                ret.AddRange(BuildNotes(data, table));
            }

            return ret;
        }

        protected override IEnumerable<EmptyReportElement> BuildEmptyElements(SampleTableData data)
        {
            yield return new EmptyReportElement(BuildTitleId(data));
            yield return new EmptyReportElement(data.Id);
        }

        // Private Methods (2) 

        private IEnumerable<BaseReportElement> BuildNotes(SampleTableData data, NormeRex.Data.Xml.GroupTable groupTable)
        {
            // Both the value and its Specified flag are set, so the zero spacing is actually
            // written out.
            groupTable.RowSpacingAfterSpecified = true;
            groupTable.RowSpacingAfter = 0;
            return data.Notes.Select(note => BuildNote(note, groupTable.Id, groupTable.SheetName));
        }

        private NormeRex.Data.Xml.ReportText BuildNote(string note, string id, string sheetName)
        {
            // Row height estimate: each newline-separated line counts ceil(length / 92) rows. A
            // 100-character line plus a 20-character line gives 2 + 1 = 3. A blank or null note
            // counts as 1, while an empty line inside a note adds 0.
            double lineCount = string.IsNullOrWhiteSpace(note)
                                   ? 1
                                   : note.Split('\n')
                                         .Sum(line => Math.Ceiling((double)line.Length / 92));
            return new NormeRex.Data.Xml.ReportText
                       {
                           Id = id,
                           Italics = true,
                           ItalicsSpecified = true,
                           Text = new[] { note },
                           MergeColumns = 8,
                           MergeColumnsSpecified = true,
                           RowHeight = 11 * lineCount + 9,
                           RowHeightSpecified = true,
                           WrapText = true,
                           WrapTextSpecified = true,
                           SheetName = sheetName
                       };
        }

        #endregion Methods
    }
}
