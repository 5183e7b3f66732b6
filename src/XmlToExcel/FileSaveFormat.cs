namespace XmlToExcel
{
    /// <summary>
    /// Numeric values are explicit and not consecutive, so keep them unchanged when adding members;
    /// code or stored settings may rely on the numbers.
    /// </summary>
    public enum FileSaveFormat
    {
		Auto = 0,

		/// <summary>
		/// CSV File
		/// </summary>
		CSV = 1,

		/// <summary>
		/// Excel 97 To 2003 File
		/// </summary>
		Excel97To2003 = 5,

		/// <summary>
		/// Office Excel 2007 Office Open XML Format
		/// </summary>
		Xlsx = 6,

		/// <summary>
		/// Office Excel 2007 Macro-Enabled Workbook
		/// </summary>
		Xlsm = 7,

		/// <summary>
		/// Office Excel 2007 Workbook Template
		/// </summary>
		Xltx = 8,

		/// <summary>
		/// Office Excel 2007 Macro-Enabled Workbook Template
		/// </summary>
		Xltm = 9,

		/// <summary>
		/// Tab Delimited File
		/// </summary>
		TabDelimited = 11,

		/// <summary>
		/// HTMLFormat
		/// </summary>
		Html = 12,

		/// <summary>
		/// Save excel in pdf format
		/// </summary>
		Pdf = 13,

		/// <summary>
		/// OpenDocument Spreadsheet
		/// </summary>
		ODS = 14,

		/// <summary>
		/// Spreadsheet Ml saving format
		/// </summary>
		SpreadsheetML = 15,

		/// <summary>
		/// Office Excel 2007 Binary Workbook
		/// </summary>
		Xlsb = 16,

		/// <summary>
		/// Web archive (single-file HTML)
		/// </summary>
		MHTML = 17,

		/// <summary>
		/// XPS Format
		/// </summary>
		XPS = 20,

		/// <summary>
		/// TIFF Format
		/// </summary>
		TIFF = 21,

		/// <summary>
		/// Unknown and Html_ShapesAsText sit outside the sequence of ordinary formats;
		/// Html_ShapesAsText is the only value above 255.
		/// </summary>
		Unknown = 255,

		Html_ShapesAsText = 256

    }
}
