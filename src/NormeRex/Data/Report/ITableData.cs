namespace NormeRex.Data.Report
{
	/// <summary>
	/// The interface providing access methods to common tabular data parameters, required to render a table (heatmap, validation, advice).
	/// </summary>
	public interface ITableData
	{
		/// <summary>
		/// By default Id is the name of the analyte, but if the analyte is repated toe.g. be re-evaluated by a curve fit
		/// That way the IDs will not be uniqe within a report. An example could be a Cq22 evaluation of amplification results
		/// ID will be still the name of an analyte = 22, but the sheet name will still be unique e.g. Cq22 Calibrated, Cq22 Concentration
		/// </summary>
		string Id { get; set; }

		/// <summary>
		/// The analyte sheet name within a report.
		/// </summary>
		string SheetName { get; set; }

		/// <summary>
		/// The Table title.
		/// </summary>
		string Title { get; set; }

		/// <summary>
		/// true if the data results in Float type and false if it a File (i.e. Text,Short Text, etc.), 
		/// otherwise null if the data type is the same for both.
		/// </summary>
		bool? Float { get; set; }
		
		/// <summary>
		/// Gets or sets a value indicating whether the table contains results.
		/// </summary>
		/// <value><c>true</c> if the table has no matching results in it; otherwise, <c>false</c>.</value>
		bool IsEmpty { get; set; }
	}
}
