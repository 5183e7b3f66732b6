namespace XmlToExcel
{
	/// <summary>
	/// XML to Excel Operation Result Status
	/// </summary>
    public enum XmlToExcelOperationResult
    {
		/// <summary>
		/// If Operation is successfull
		/// </summary>
		Success,
		/// <summary>
		/// If Operation is failed
		/// </summary>
		Failed
    }
}
