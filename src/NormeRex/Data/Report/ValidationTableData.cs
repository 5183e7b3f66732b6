/*
 * Holds the settings and rows of a validation table. The flags choose which parts are shown, the
 * strings label columns, and each row carries an image, result, expression, description and failed
 * samples.
 */
using System.Collections.Generic;
using NormeRex.Data.Xml;

namespace NormeRex.Data.Report
{
	public class ValidationTableData : TableDataBase
	{
		public bool IncludeHeader { get; set; }
		public bool IncludeExpression { get; set; }
		public bool IncludeDescription { get; set; }
		public bool IncludeFailureDetails { get; set; }

		public string DescriptionColumnText { get; set; }
		public string ResultsColumnText { get; set; }

		public TableResultsColumn ResultColumnPosition { get; set; }

		public class Row
		{
			public StockImageType Image { get; set; }
			public string Result { get; set; }
			public string Expression { get; set; }
			public string Description { get; set; }
			public Rep[] FailedSamples { get; set; }
		}

		/// <summary>
		/// Starts as an empty list, so rows can be added without a null check.
		/// </summary>
		public List<Row> Rows { get; set; } = new List<Row>();
	}
}
