namespace XmlToExcel
{
	/// <summary>
	/// Chooses whether a table column holds text or shapes.
	/// </summary>
	public enum TableColumnType
	{
		/// <summary>
		/// Column allignd as text
		/// </summary>
		Text,
		/// <summary>
		/// Column aligned as shape
		/// </summary>
		Shape
	}
}
