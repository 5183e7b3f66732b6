/*
 * QC results table data with no members beyond its base type.
 */
namespace NormeRex.Data.Report
{
	public class QCResultsData : TableDataBase
	{
		public QCResultsData()
		{
		}
	}
}
