namespace NormeRex.MatrixTransform.EditorControl.Models
{
	/// <summary>
	///   Specifies possible direction of moving item inside lists
	/// </summary>
	public enum ListItemMoveDirection
	{
		/// <summary>
		///   Remove item from the list
		/// </summary>
		None,

		/// <summary>
		///   Place item to the top position of the list
		/// </summary>
		Top,

		/// <summary>
		///   Move item above
		/// </summary>
		Up,

		/// <summary>
		///   Move item below
		/// </summary>
		Down,

		/// <summary>
		///   Place item to the bottom position of the list
		/// </summary>
		Bottom
	}
}
