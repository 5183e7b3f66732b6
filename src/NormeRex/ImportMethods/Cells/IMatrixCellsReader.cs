using System.Collections.Generic;

namespace NormeRex.ImportMethods.Cells
{
    /// <summary>
    /// Lets clients read the specified cells matrix.
    /// </summary>
    internal interface IMatrixCellsReader
    {
        /// <summary>
        /// Reads the cells matrix.
        /// </summary>
        IEnumerable<string>
        Read();
    }
}
