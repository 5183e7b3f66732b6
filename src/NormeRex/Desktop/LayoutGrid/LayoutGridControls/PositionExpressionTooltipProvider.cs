/*
 * Supplies a cell's tooltip text straight from the cell's Value.Value, with no formatting or
 * fallback.
 */
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models;

namespace NormeRex.Desktop.LayoutGrid.LayoutGridControls
{
    public class PositionExpressionTooltipProvider : ITooltipProvider
    {
        public string GetTooltip(CellData cellData)
        {
            return cellData.Value.Value;
        }
    }
}
