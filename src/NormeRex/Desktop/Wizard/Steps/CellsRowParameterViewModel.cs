/*
 * Row parameter: an indexed cells parameter typed to RowCellsReference, passing its index and id
 * to the base.
 */
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.Wizard.Steps
{
	public class CellsRowParameterViewModel : CellsIndexedParameterViewModel<RowCellsReference>
	{
		#region Constructors
		public CellsRowParameterViewModel(int index, string id)
			: base(index, id)
		{
		}
		#endregion
	}
}
