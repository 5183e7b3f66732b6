/*
 * Turns matrix table data into a list of report elements. Nothing is emitted when there are no
 * rows; otherwise the output is a landscape page break, an optional caption, the table, and a
 * portrait page break. Building the table is handed to MatrixTableConverter, and a table flagged
 * empty becomes a placeholder text instead. BuildEmptyElements yields placeholders keyed by the
 * caption id and the data id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using D = NormeRex.Data;

using NormeRex.Analysis.Reports;

namespace ReportBuilders
{
    class MatrixTableReportBuilder : ReportConverterBase<D.Report.MatrixTableData>
    {
        protected override IEnumerable<D.Xml.BaseReportElement> BuildElements( D.Report.MatrixTableData data )
        {
            List<D.Xml.BaseReportElement> elementList = new List<D.Xml.BaseReportElement>();

            // Null or empty Rows returns an empty list, so not even the page breaks are emitted.
            if( data.Rows == null || !data.Rows.Any() )
                return elementList;

            // The table sits between a landscape and a portrait break, so the content after it
            // goes back to portrait.
            elementList.Add( CreateOrientationPageBreak( D.Xml.PageBreakOrientation.Landscape ) );

            D.Xml.BaseReportElement captionElement = CreateTitleElement( data );
            // The caption may be null and is then left out.
            if( captionElement != null )
                elementList.Add( captionElement );

            elementList.Add( EmitXmlEmlemntForTable( data ) );

            elementList.Add( CreateOrientationPageBreak( D.Xml.PageBreakOrientation.Portrait ) );

            return elementList;
        }
        

        private D.Xml.BaseReportElement EmitXmlEmlemntForTable( D.Report.MatrixTableData mtData )
        {
            // IsTableEmpty is checked apart from Rows, so data with rows can still come out as the
            // placeholder text.
            if( mtData.IsTableEmpty )
                return MakeGenericTableResultText( mtData );

            return new MatrixTableConverter( mtData ).BuildTable();
        }
        /// <summary>
        /// Strips every space from the id and appends a suffix, e.g. "Load Table" gives
        /// "LoadTableCaption".
        /// </summary>
        protected override string BuildTitleId( D.Report.MatrixTableData data )
        {
            return data.Id.Replace( " ", "" ) + "Caption";
        }
        protected override IEnumerable<EmptyReportElement> BuildEmptyElements( D.Report.MatrixTableData data )
        {
            yield return new EmptyReportElement( BuildTitleId( data ) );
            yield return new EmptyReportElement( data.Id );
        }

        private D.Xml.BaseReportElement CreateOrientationPageBreak( D.Xml.PageBreakOrientation orientation )
        {
            return new D.Xml.PageBreak() { Orientation = orientation, OrientationSpecified = true, };
        }
        /// <summary>
        /// The text spans one more column than the header has entries, e.g. 3 header entries merge
        /// 4 columns, so Header must not be null.
        /// </summary>
        private D.Xml.ReportText MakeGenericTableResultText( D.Report.MatrixTableData data )
        {
            return new D.Xml.ReportText()
            {
                Id = data.Id + "EmptyInfo",
                MergeColumns = (uint)(data.Header.Count + 1),
                MergeColumnsSpecified = true,
                Text = new[] { "Any matrix are not specified to this MatrixTable" },
                RowSpacingAfter = 0,
                RowSpacingAfterSpecified = true,
            };
        }
    }
}
