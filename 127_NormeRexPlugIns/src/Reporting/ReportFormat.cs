namespace NormeRex.PlugIns.Reporting
{
	/// <summary>
	/// Unknown is zero, so an unset value is read as Unknown.
	/// </summary>
	public enum ReportFormat
	{
		Unknown = 0,
		Pdf = 1,
		Xlsx = 2,
		Docx = 3,
		Xml = 4,
		Xslt = 5,
	}
}
