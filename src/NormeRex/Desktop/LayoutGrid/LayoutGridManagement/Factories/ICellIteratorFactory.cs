/*
 * Creates an ICellIterator that yields the address regions of a layout.
 */
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.CellIterators;

namespace NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Factories
{
    public interface ICellIteratorFactory
    {
        ICellIterator Create();
    }
}
