namespace NormeRex.PlugIns.Reporting
{
	/// <summary>
	/// None is zero, so an unset value is read as None.
	/// </summary>
	public enum ReportFormat
	{
		None = 0,
		PDF = 1,
		XLSX = 2,
		DOCX = 3,
		XML = 4,
		XSLT = 5,
	}
}
