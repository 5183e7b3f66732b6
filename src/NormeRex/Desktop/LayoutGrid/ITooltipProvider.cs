/*
 * Supplies tooltip text for a cell from its CellData; ILayoutVisual holds one.
 */
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models;

namespace NormeRex.Desktop.LayoutGrid
{
    public interface ITooltipProvider
    {
        string GetTooltip(CellData cellData);
    }
}
