/*
 * A distinct exception type that hands its message and optional inner cause to Exception.
 */
using System;

namespace NormeRex.ImportMethods.Direct
{
    public class ListDataException : Exception
    {
        public ListDataException(string message, Exception innerException=null)
            : base(message,innerException) { }
    }
}
