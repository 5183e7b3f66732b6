namespace XmlToExcel
{
	/// <summary>
	/// text align of group table
	/// </summary>
	public enum GroupTableTextAlignment
	{
		/// <summary>
		/// Left Align
		/// </summary>
		Left,
		/// <summary>
		///Centre
		/// </summary>
		Centre,
		/// <summary>
		///Right Align
		/// </summary>
		Right
	}

}
