namespace NormeRex.Desktop.Editors
{
	/// <summary>
	/// The single item of a panel editor: the summary text it shows and the editor its drop-down holds.
	/// </summary>
	public interface IDataContainer
	{
		string Summary { get; set; }

		object Editor { get; set; }
	}
}
