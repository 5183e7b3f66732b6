/*
 * Header table data that is flagged empty as soon as constructed.
 */
namespace NormeRex.Data.Report
{
	public class HeaderData : TableDataBase
	{
		public HeaderData()
		{
			IsEmpty = true;
		}
	}
}
