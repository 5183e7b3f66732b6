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

        /// <summary>The hub's form: the message with its severity (only errors are thrown).</summary>
        public AssayDataInvalidException(string message, SeverityCode severity) : base(message)
        {
        }
    }

    /// <summary>
    /// The severity of invalid assay data.
    /// </summary>
    public enum SeverityCode
    {
        Error
    }
}
