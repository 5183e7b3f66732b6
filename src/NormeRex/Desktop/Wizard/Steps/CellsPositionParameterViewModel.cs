/*
 * Cell parameter bound to PositionCellsReference, passing its index and id straight to the generic
 * base.
 */
namespace NormeRex.Desktop.Wizard.Steps
{
    using NormeRex.Data.Xml;

    public class CellsPositionParameterViewModel : CellsIndexedParameterViewModel<PositionCellsReference>
    {
        public CellsPositionParameterViewModel(int index, string id)
            : base(index, id)
        { }
    }
}
