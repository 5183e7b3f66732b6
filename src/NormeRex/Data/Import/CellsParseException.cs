/*
 * Exception for failures while parsing imported cell data; StringDataParser throws it when the
 * start-after text is not found.
 */
using System;

namespace NormeRex.Data.Import
{
    [Serializable()]
    public class CellsParseException : Exception
    {
        public CellsParseException() : base() { }

        public CellsParseException(string message) : base(message) { }

        public CellsParseException(string message, Exception innerException) : base(message, innerException) { }
    }
}
