namespace NormeRex.Desktop.Analysis.Models
{
    using System;

    /// <summary>
    /// Thrown when loaded AssayData is invalid.
    /// </summary>
    public class AssayDataInvalidException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AssayDataInvalidException" /> class.
        /// </summary>
        /// <param name="message">The error message to display.</param>
        /// <param name="innerException">The nested exception.</param>
        public AssayDataInvalidException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
