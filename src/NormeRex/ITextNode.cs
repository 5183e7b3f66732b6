namespace NormeRex
{
	/// <summary>
	/// A node of plain text.
	/// </summary>
	public interface ITextNode : INode
	{
	}
}
