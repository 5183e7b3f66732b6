/*
 * Turns a set of matrix iterators into frame cells, with separate sequences for the horizontal and
 * vertical frames; both can take IContainerData.Matrices as input.
 */
using System.Collections.Generic;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.DataIterators;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models;

namespace NormeRex.Desktop.LayoutGrid.LayoutGridManagement.CellContentProviders
{
  public interface IFrameData
  {
    IEnumerable<CellData> EnumerateHorizontalFrameData(IEnumerable<IMatrixDataIterator> matrixData);
    
    IEnumerable<CellData> EnumerateVerticalFrameData(IEnumerable<IMatrixDataIterator> matrixData);
  }
}
