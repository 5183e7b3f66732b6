/*
 * Gives one matrix's cells as CellData, with the name cells kept apart from the data cells.
 */
using System.Collections.Generic;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models;

namespace NormeRex.Desktop.LayoutGrid.LayoutGridManagement.DataIterators
{
  public interface IMatrixDataIterator
  {
    IEnumerable<CellData> GetMatrixName();    
    
    IEnumerable<CellData> EnumerateData();
  }
}
