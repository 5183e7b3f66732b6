/*
 * Yields CellAddress sequences for each layout region: horizontal frame, vertical frame, name cell
 * and content cells.
 */
using System.Collections.Generic;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models;

namespace NormeRex.Desktop.LayoutGrid.LayoutGridManagement.CellIterators
{
    public interface ICellIterator
    {
        IEnumerable<CellAddress> GetHorizontalFrame();

        IEnumerable<CellAddress> GetVerticalFrame();
        
        /// <summary>
        /// A sequence is returned, so the name cell may be absent.
        /// </summary>
        IEnumerable<CellAddress> GetNameCell();
        
        IEnumerable<CellAddress> GetContentCells();
    }
}
