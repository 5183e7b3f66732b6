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

		public string Id { get; }
		public string DisplayName { get; }
		public string Value { get; set; }
	}
}
