/*
 * Carries advice-table content as plain data: Items starts as an empty list, and each nested row
 * pairs a typed message with an optional link and optional merge-column and icon-position
 * settings.
 */
using System.Collections.Generic;
using NormeRex.Data.Xml;

namespace NormeRex.Data.Report
{
    public class AdviceTableData : TableDataBase
    {
	    public AdviceTableData()
	    {
	    }

        public List< AdviseTableRow > Items { get; set; } = new List< AdviseTableRow >();

        public class AdviseTableRow
        {
	        public AdviseTableRow()
	        {
	        }

	        public AdviceMessageType MessageType { get; set; }

            public string Message { get; set; }

            public uint? MessageMergeColumns { get; set; }

            public string Link { get; set; }

            public string LinkDisplayText { get; set; }

            public IconPosition? IconPosition { get; set; }
        }
    }
}
