/*
 * Exposes a container's matrices as IMatrixDataIterator sequences, each yielding its name and cell
 * data.
 */
using System.Collections.Generic;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.DataIterators;

namespace NormeRex.Desktop.LayoutGrid.LayoutGridManagement.CellContentProviders
{
  public interface IContainerData
  {
    IEnumerable<IMatrixDataIterator> Matrices { get; }
  }
}
