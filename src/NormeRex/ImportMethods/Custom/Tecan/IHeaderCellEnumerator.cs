/*
 * Contract that yields cell locations for a given row and reports the row it is currently on.
 */
using System.Collections.Generic;

namespace NormeRex.ImportMethods.Custom.Tecan
{
    internal interface IHeaderCellEnumerator
    {
        int CurrentRow { get; }

        IEnumerable<CellLocation> Enumerate(int row);
    }
}
