/*
 * Holds a layout grid's display settings; LayoutRenderer reads its mode to choose grid or list
 * drawing.
 */
namespace NormeRex.Desktop.LayoutGrid
{
	public class LayoutGridStyle
	{
		#region Public Properties

		public LayoutGridMode LayoutGridMode { get; set; }

		public bool IsReadOnly { get; set; }

		public bool ColorContentCells { get; set; }

		public bool IncludeMatrixHeaders { get; set; }

		public bool ShowCellBorders { get; set; }

		#endregion
	}
}
