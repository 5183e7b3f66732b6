/*
 * Table data that wraps one report element object.
 */
using NormeRex.Data.Xml;

namespace NormeRex.Data.Report
{
	public class ReportElementData : TableDataBase
	{
		public ReportElementData()
		{
		}

		public BaseReportElementWithId ReportElement { get; set; }
	}
}
