/*
 * Builds the IFrameData that turns matrix iterators into frame cells.
 */
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.CellContentProviders;

namespace NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Factories
{
    public interface IFrameDataBuilder
    {
        IFrameData Build();
    }
}
