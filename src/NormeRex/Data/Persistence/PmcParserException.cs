using System;

namespace NormeRex.Data.Persistence
{
    /// <summary>
    /// Pmc parser exception.
    /// </summary>
    public class PmcParserException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PmcParserException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public PmcParserException(string message, Exception innerException = null) : base(message, innerException)
        {
            
        }
    }
}
