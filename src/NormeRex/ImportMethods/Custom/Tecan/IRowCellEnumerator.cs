/*
 * Contract that yields the data cells belonging to a position header and reports the row it is
 * currently on.
 */
using System.Collections.Generic;

namespace NormeRex.ImportMethods.Custom.Tecan
{
    internal interface IRowCellEnumerator
    {
        int CurrentRow { get; }

        IEnumerable<DataCell> Enumerate(PositionHeaderCell positionHeader);
    }
}
