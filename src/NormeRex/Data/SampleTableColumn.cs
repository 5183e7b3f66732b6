namespace NormeRex.Data
{
	/// <summary>
	/// One named column of a sample table, holding an editable value.
	/// </summary>
	public class SampleTableColumn	
	{
		public SampleTableColumn (string id, string name)
		{
			Id = id;
			DisplayName = name;
		}

		/// <summary>
		/// A column named after its content, such as a matrix, that records the class of the
		/// transform producing it and its place in the format order; the name is also its id.
		/// </summary>
		public SampleTableColumn (string name, Xml.ClassName? transformClassName, int? formatOrder = null)
			: this(name, name)
		{
			TransformClassName = transformClassName;
			FormatOrder = formatOrder;
		}

		public string Id { get; }
		public string DisplayName { get; }
		public string Value { get; set; }
		public Xml.ClassName? TransformClassName { get; }
		public int? FormatOrder { get; }
	}
}
