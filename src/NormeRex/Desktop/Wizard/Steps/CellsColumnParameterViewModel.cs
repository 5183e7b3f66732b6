/*
 * Column parameter view model; it adds nothing to indexed export and exports as a
 * ColumnCellsReference.
 */
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.Wizard.Steps
{
    public class CellsColumnParameterViewModel : CellsIndexedParameterViewModel<ColumnCellsReference>
    {
        public CellsColumnParameterViewModel(int index, string id) : base(index, id)
        {
        }
    }
}
