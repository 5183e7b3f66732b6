using System;

namespace NormeRex.Data
{
    /// <summary>
    /// Raised for assay data that cannot be used. An optional inner exception keeps the original
    /// cause.
    /// </summary>
    public class AssayDataInvalidException : Exception
    {
        public AssayDataInvalidException(string message, Exception innerException = null) : base(message, innerException)
        {

        }
    }
}
