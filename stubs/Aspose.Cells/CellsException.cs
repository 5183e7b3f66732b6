// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
using System;

namespace Aspose.Cells
{
    /// <summary>Thrown when a file cannot be read as a workbook (unknown format, damaged file).</summary>
    public class CellsException : Exception
    {
        public CellsException(string message)
            : base(message)
        {
        }

        public CellsException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
