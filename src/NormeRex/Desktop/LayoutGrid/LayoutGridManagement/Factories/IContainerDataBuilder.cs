/*
 * Builds an IContainerData, the source of matrix iterators for a layout.
 */
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.CellContentProviders;

namespace NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Factories
{
    public interface IContainerDataBuilder
    {
        IContainerData Build();
    }
}
