using System.Collections.Generic;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;

namespace NormeRex.Analysis.Reports
{
	/// <summary>
	/// Converts a read <see cref="ITableData"/> into an enumeration of <see cref="BaseReportElement"/>s.
	/// </summary>
	/// <remarks>The purpose of this is to convert generic data into data suitable for rendering reports.</remarks>
	public interface IReportDataConverter
	{
		#region Methods
		/// <summary>
		/// Converts a stream of data into a stream of <see cref="BaseReportElement"/>s.
		/// </summary>
		/// <param name="data">The <see cref="ITableData" /> to convert.</param>
		/// <returns>An <see cref="IEnumerable{T}">enumeration</see> with the generated <see cref="BaseReportElement">elements</see>.</returns>
		IEnumerable<BaseReportElement> Convert(ITableData data);
		#endregion
	}
}
